using System.Runtime.Serialization;
using DaldaVia.UI.Common.Properties;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Serves as a base class for Ribbon ViewModels.
    /// Class is marked as serializable so it can be saved when using ClickOnce technology to deploy the client application
    /// </summary>
    [DataContract]
    public abstract class RibbonViewModel : ViewModel
    {
        #region Public Properties

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        #endregion Public Properties

        private bool isEnabled = true;
    }
}
