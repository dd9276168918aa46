/*
 * A concrete entity that changes only how detaching works. Before the base detach runs, it
 * detaches every relation anywhere in the model whose target is this entity, so no relation is
 * left pointing at the removed entity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel
{
    [EntityObjectType(typeof(EntityObject))]
    [DataContract]
    public class ModelEntity : ModelEntityBase
    {
        public ModelEntity() : base()
        {
        }

        public ModelEntity(ModelEntity element)
            : base(element)
        {
        }

        public ModelEntity(IEnumerable<KeyValuePair<object, object>> properties) : base(properties) { }
        

        protected override internal void Detach()
        {
            // Scans all entities, this one included, so a relation from this entity to itself is
            // detached too.
            foreach (ModelEntityBase modelEntity in Model.GetModel(this).Entities)
            {
                foreach (Relation relation in modelEntity.Relations)
                {
                    // The object cast makes this a reference comparison that bypasses any
                    // overloaded == operator, so only relations to this exact instance match.
                    if ((object)relation.Target == this)
                    {
                        relation.Detach();
                    }
                }
            }
            // This runs last because the scan above finds the model through this entity before the
            // base detach runs.
            base.Detach();
        }
    }
}
