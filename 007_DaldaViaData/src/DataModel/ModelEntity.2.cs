/*
 * Defines the entity model type whose detach first cuts the links pointing at it: every relation,
 * in every entity of the owning model, whose Target is this entity is detached, and only then does
 * the base detach run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data.Properties;
using DaldaVia.Data.SchemaProvider.Update;

namespace DaldaVia.Data.DataModel
{
    [DataContract,
        EntityObjectType(typeof(EntityObject))]
    public class ModelEntity : ModelEntityBase
    {
        public ModelEntity()
        {
        }

        public ModelEntity(ModelEntity element)
            : base(element)
        {
        }

        public ModelEntity(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// Disconnects the <see cref="ModelEntity"/> from its parent and from datatype descriptions.
        /// </summary>
        protected internal override void Detach()
        {
            var model = Model.GetModel(this);

            // The scan covers all entities, this one included, so a relation of this entity that
            // targets itself is detached too.
            foreach (var entity in model.Entities)
            {
                foreach (var relation in entity.Relations)
                {
                    if (relation.Target == this)
                    {
                        relation.Detach();
                    }
                }
            }

            base.Detach();
        }
    }
}
