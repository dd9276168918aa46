/*
 * Wraps one entity object and one of its model elements as a dynamic object whose member names are
 * permission type names. Reading a member asks PermissionEvaluator whether that permission
 * initially holds for the element, and OnPropertyChanged lets the owning collection announce that
 * one of these permission values changed.
 */
using System;
using System.ComponentModel;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Security
{
    /// <summary>
    /// Exposes the permissions of a single member of an entity object by permission type name.
    /// </summary>
    public class MemberAccessPermission : DynamicObject, INotifyPropertyChanged
    {
        public MemberAccessPermission(EntityObject entityObject, ModelElement modelElement)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }

            if (modelElement == null)
            {
                throw new ArgumentNullException("modelElement");
            }

            this.EntityObject = entityObject;
            this.ModelElement = modelElement;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private EntityObject EntityObject { get; set; }

        private ModelElement ModelElement { get; set; }

        /// <summary>
        /// The member name is parsed as a PermissionType name, so an unknown name makes Enum.Parse
        /// throw ArgumentException. The result is not cached and is evaluated again on each read.
        /// </summary>
        public override object GetMember(string name)
        {
            return PermissionEvaluator.HasInitialMemberPermission(
                this.EntityObject,
                this.ModelElement.Name,
                (PermissionType)Enum.Parse(typeof(PermissionType), name));
        }

        protected internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
