using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Shows an image, taken from a named resource or from a URI, with its size, stretch and tooltip.
    /// </summary>
    [DataContract]
    public class ImageCell : Cell
    {
        string staticResource;
        [DefaultValue(null)]
        public string StaticResource
        {
            get { return staticResource; }
            set
            {
                staticResource = value;
                OnPropertyChanged(nameof(StaticResource));
            }
        }

        string uri;
        [DefaultValue(null)]
        public string Uri
        {
            get { return uri; }
            set
            {
                uri = value;
                OnPropertyChanged(nameof(Uri));
            }
        }

        double? imageWidth;
        [DefaultValue(null)]
        public double? ImageWidth
        {
            get { return imageWidth; }
            set
            {
                imageWidth = value;
                OnPropertyChanged(nameof(ImageWidth));
            }
        }

        double? imageHeight;
        [DefaultValue(null)]
        public double? ImageHeight
        {
            get { return imageHeight; }
            set
            {
                imageHeight = value;
                OnPropertyChanged(nameof(ImageHeight));
            }
        }

        // The name of a System.Windows.Media.Stretch value (Uniform, Fill, ...): kept as text so that the data
        // model needs no WPF assembly where it runs without one (scripts reflect over every view type).
        string stretch;
        [DefaultValue(null)]
        public string Stretch
        {
            get { return stretch; }
            set
            {
                stretch = value;
                OnPropertyChanged(nameof(Stretch));
            }
        }

        string tooltip;
        [DefaultValue(null)]
        public string Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }
    }

    /// <summary>
    /// How the image fills its cell; the names are those of the WPF Stretch the form markup is built with. Kept in
    /// the data layer, so that the view types load where WPF is absent (the script preamble imports them all).
    /// </summary>
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}
