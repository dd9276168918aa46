using System.Runtime.Serialization;
using System.Security.Policy;
using System.Web;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Provides data for an UI element.
    /// </summary>
    [DataContract]
    public class ListAction : NamedDynamicObject
    {
        /// <summary>
        /// Nullable so that "not set" can be told apart from an explicit false.
        /// </summary>
        private bool? reselectEntityObject;

        /// <summary>
        /// Gets or sets a value indicating whether [reselect entity object].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [reselect entity object]; otherwise, <c>false</c>.
        /// </value>
        public bool? ReselectEntityObject
        {
            get
            {
                return reselectEntityObject;
            }
            set
            {
                reselectEntityObject = value;
                // Notifies even when the value is unchanged.
                OnPropertyChanged("ReselectEntityObject");
            }
        }
    }
}
