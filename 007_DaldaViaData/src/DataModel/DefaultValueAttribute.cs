using System;
using System.Reflection;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// The default value of a property class, and, since it shadows System.ComponentModel.DefaultValue in this
    /// namespace, of the view properties marked [DefaultValue]: as that attribute it lets XAML leave defaults out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class DefaultValueAttribute : System.ComponentModel.DefaultValueAttribute
    {
        #region Constructors

        public DefaultValueAttribute(Type type)
            : base((object)null)
        {
            // [DefaultValue(null)] on view properties binds here; it stands for a null default.
            if (type == null)
            {
                return;
            }

            // GetValue is found by name, so renaming it makes this constructor fail when the
            // attribute is read.
            MethodInfo generalGetValueInfo = typeof(Default).GetMethod("GetValue");
            var getValueInfo = generalGetValueInfo.MakeGenericMethod(new[] { type });
            // The default is computed whenever the attribute is created, so a DateTime default is
            // the date on which it is read.
            DefaultValue = getValueInfo.Invoke(null, new object[] { });
        }

        /// <summary>
        /// A type passed as an argument selects the Type overload instead, so a Type cannot be
        /// stored as a literal default here.
        /// </summary>
        public DefaultValueAttribute(object defaultValue)
            : base((object)null)
        {
            DefaultValue = defaultValue;
        }

        #endregion

        #region Properties

        public object DefaultValue
        {
            get { return this.Value; }
            private set { this.SetValue(value); }
        }

        #endregion
    }
}
