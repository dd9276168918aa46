/*
 * Describes a model element that stands for a CLR interface. The interface is stored by full type
 * name so that it serializes, while the Type object is kept only in memory and resolved through
 * DynamicTypeProvider when unset. Setting the type fills in an empty type name and an empty
 * element name. Validation asks ClrTypeBuilder whether the type qualifies and adds a property
 * message if not. The attribute marks interfaces to be treated this way.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DaldaVia.Data.Extensibility;

namespace DaldaVia.Data.DataModel
{
    [DataContract]
    public sealed class ModelEntityInterface:ModelElement
    {
        private System.Type interfaceType;
        private string interfaceTypeName;

        public ModelEntityInterface()
        {
        }

        public ModelEntityInterface(IEnumerable<KeyValuePair<object, object>> properties) : base(properties)
        {
        }

        /// <summary>
        /// Copies only the type name, not the cached Type, so the copy resolves its type from the
        /// name on first read.
        /// </summary>
        public ModelEntityInterface(ModelEntityInterface source) : base(source)
        {
            this.interfaceTypeName = source.InterfaceTypeName;
        }

        [JsonIgnore]
        public System.Type InterfaceType
        {
            get
            {
                // The resolved type is not stored back, so each read while the field is unset
                // calls the provider again.
                if (this.interfaceType == null)
                {
                    return DynamicTypeProvider.GetInterfaceType(this.InterfaceTypeName);
                }
                else
                {
                    return this.interfaceType;
                }
            }
            set
            {
                this.interfaceType = value;
                this.OnPropertyChanged("InterfaceType");

                // Existing values win and only empty ones are derived, e.g. a type Ns.IFoo gives
                // InterfaceTypeName "Ns.IFoo" and Name "Ns_IFoo".
                if (string.IsNullOrEmpty(this.InterfaceTypeName))
                {
                    this.InterfaceTypeName = value.FullName;
                }

                if (string.IsNullOrEmpty(this.Name))
                {
                    this.Name = ModelEntityInterface.GetInterfaceIdentifier(value.FullName);
                }
            }
        }

        [DataMember]
        public string InterfaceTypeName
        {
            get
            {
                return this.interfaceTypeName;
            }
            set
            {
                this.interfaceTypeName = value;
            }
        }

        /// <summary>
        /// Turns a full type name into an identifier by replacing dots with underscores, e.g.
        /// "A.B.IFoo" becomes "A_B_IFoo".
        /// </summary>
        public static string GetInterfaceIdentifier(string typeFullName)
        {
            return typeFullName.Replace('.', '_');
        }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages,
            bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // If InterfaceType is null, the message text falls back to InterfaceTypeName.
            if (!ClrTypeBuilder.ValidateModelEntityInterfaceType(this.InterfaceType))
            {
                messages.Add(new PropertyValidationMessage
                {
                    PropertyName = "InterfaceType",
                    TypeName = this.GetType().Name,
                    ErrorMessage = string.Format("The interface {0} of type {1} is no valid ModelEntityInterface.", this.Name, this.InterfaceType == null ? this.InterfaceTypeName : this.InterfaceType.FullName)
                });
            }
        }
    }

    /// <summary>
    /// Defines that an interface is a ModelEntityInterface.
    /// </summary>
    /// <remarks>
    /// ModelEntityInterfaces are used to describe parts of a ModelEntity in a re-usable way
    /// </remarks>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class ModelEntityInterfaceAttribute : Attribute
    {
        public ModelEntityInterfaceAttribute()
        {
        }      
    }
}
