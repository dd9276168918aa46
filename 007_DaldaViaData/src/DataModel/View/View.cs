using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Base of the view configurations (<see cref="Form"/>, <see cref="List"/>) held as XAML markup by an EntityView.
    /// </summary>
    [DataContract]
    public abstract class View : NamedDynamicObject
    {
        string modelEntityName;
        [DefaultValue(null)]
        public string ModelEntityName
        {
            get { return modelEntityName; }
            set
            {
                modelEntityName = value;
                OnPropertyChanged(nameof(ModelEntityName));
            }
        }
    }
}
