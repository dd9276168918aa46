/*
 * Wraps a sequence of entity objects so that data-binding consumers can discover columns through
 * ITypedList. Columns come from the model entity of the first item, or, when the sequence is empty
 * or null, from the entity given to the constructor. There is one descriptor per property followed
 * by one per relation, and enumeration passes straight through to the wrapped sequence.
 */
using System;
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

    public TypedEntityObjectList(IEnumerable<EntityObject> entityObjects)
    {
      this.entityObjects = entityObjects;
    }

    public TypedEntityObjectList(IEnumerable<EntityObject> entityObjects, ModelEntityBase underlyingModelEntity)
    {
      this.entityObjects = entityObjects;
      this.underlyingModelEntity = underlyingModelEntity;
    }

    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();
      // Count() and First() each enumerate the sequence, so a lazily evaluated source runs twice.
      // With neither items nor an entity, the collection is empty.
      if (this.entityObjects != null && this.entityObjects.Count() > 0)
      {
        propertyDescriptors = GetPropertyDescriptors(this.entityObjects.First().Entity);
      }
      else if (this.underlyingModelEntity != null)
      {
        propertyDescriptors = GetPropertyDescriptors(this.underlyingModelEntity);
      }

      return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
    }

    public string GetListName(PropertyDescriptor[] listAccessors)
    {
      return string.Empty;
    }

    public IEnumerator<EntityObject> GetEnumerator()
    {
      return entityObjects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return entityObjects.GetEnumerator();
    }

    private static List<PropertyDescriptor> GetPropertyDescriptors(ModelEntityBase modelEntity)
    {
      List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();

      foreach (ModelProperty modelProperty in modelEntity.Properties)
      {
        propertyDescriptors.Add(TypeDescriptor.CreateProperty(typeof(EntityObject), modelProperty.Name, modelProperty.DataType, null));
      }

      foreach (RelationBase modelRelation in modelEntity.AllRelations)
      {
        // Relations are exposed as EntityObject-typed columns. For example, an entity with three
        // properties and two relations yields five descriptors, properties first.
        propertyDescriptors.Add(TypeDescriptor.CreateProperty(typeof(EntityObject), modelRelation.Name, typeof(EntityObject), null));
      }

      return propertyDescriptors;
    }
  }
}
