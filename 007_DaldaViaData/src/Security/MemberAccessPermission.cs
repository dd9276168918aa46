/*
 * Exposes an entity object's permissions on one model member as dynamic properties named after
 * PermissionType values. Each read evaluates the permission afresh. OnPropertyChanged lets the
 * owning collection tell bindings that a given permission may have changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Security
{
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
                throw new ArgumentNullException("modelProperty");
            }
            this.EntityObject = entityObject;
            this.ModelElement = modelElement;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private EntityObject EntityObject { get; set; }

        private ModelElement ModelElement { get; set; }

        public override object GetMember(string name)
        {
            // The member name must match a PermissionType name exactly, or Enum.Parse throws
            // ArgumentException.
            return PermissionEvaluator.HasInitialMemberPermission(this.EntityObject, this.ModelElement.Name, (PermissionType)Enum.Parse(typeof(PermissionType), name));
        }

        /// <summary>
        /// Raised with the permission's name, so bindings re-read that dynamic member.
        /// </summary>
        protected internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
