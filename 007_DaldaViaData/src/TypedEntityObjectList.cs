/*
 * Lets data-binding controls show entity objects as rows with columns. The columns come from the
 * entity of the first object, or from a supplied model entity when the list is empty. Enumeration
 * goes straight to the wrapped sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data
{
    public class TypedEntityObjectList : ITypedList, IEnumerable<EntityObject>
    {
        private IEnumerable<EntityObject> entityObjects;
        private ModelEntityBase underlyingModelEntity;

        /// <summary>
        /// With this constructor, an empty or null sequence produces no columns at all.
        /// </summary>
        public TypedEntityObjectList(IEnumerable<EntityObject> entityObjects)
        {
            this.entityObjects = entityObjects;
        }

        public TypedEntityObjectList(IEnumerable<EntityObject> entityObjects, ModelEntityBase underlyingModelEntity)
        {
            this.entityObjects = entityObjects;
            this.underlyingModelEntity = underlyingModelEntity;
        }

        /// <summary>
        /// listAccessors is not used, so every request gets the same top-level columns.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            List<PropertyDescriptor> pdList = new List<PropertyDescriptor>();

            if (entityObjects != null && entityObjects.Count() > 0)
            {
                // All columns come from the first object's entity, so the list is expected to hold
                // objects of a single entity.
                pdList = GetPropertyDescriptors(entityObjects.First().Entity);
            }
            else if (underlyingModelEntity != null)
            {
                pdList = GetPropertyDescriptors(underlyingModelEntity);
            }

            return new PropertyDescriptorCollection(pdList.ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return string.Empty;
        }

        public IEnumerator<EntityObject> GetEnumerator()
        {
            return entityObjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return entityObjects.GetEnumerator();
        }

        /// <summary>
        /// Each model property becomes a column typed by its DataType, and then each relation
        /// becomes a column typed as EntityObject. For example, one property and two relations give
        /// three descriptors in that order.
        /// </summary>
        private static List<PropertyDescriptor> GetPropertyDescriptors(ModelEntityBase modelEntity)
        {
            List<PropertyDescriptor> pdList = new List<PropertyDescriptor>();

            foreach (var prop in modelEntity.Properties)
            {
                pdList.Add(TypeDescriptor.CreateProperty(typeof(EntityObject), prop.Name, prop.DataType));
            }

            foreach (var rel in modelEntity.AllRelations)
            {
                pdList.Add(TypeDescriptor.CreateProperty(typeof(EntityObject), rel.Name, typeof(EntityObject)));
            }

            return pdList;
        }
    }
}
