/*
 * Builds a BitmapImage from a bound byte array for display. Missing or undecodable data gives a
 * blank 32 by 32 bitmap, so the binding target always receives an image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Globalization;
using DaldaVia.UI.Common.Properties;

namespace DaldaVia.UI.Common.Converters
{
    public class ByteArrayToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                // A value that is not a byte array becomes null here. MemoryStream then throws
                // inside the try, so that case also ends in the placeholder bitmap.
                byte[] ByteStream = value as byte[];

                BitmapImage BitmapImage = new BitmapImage();

                try
                {
                    BitmapImage.BeginInit();
                    BitmapImage.StreamSource = new MemoryStream(ByteStream);
                    // EndInit decodes the stream, so corrupt image data fails here and is caught
                    // below.
                    BitmapImage.EndInit();
                }
                catch (Exception)
                {
                    // A blank 32x32 RGB bitmap stands in for data that cannot be decoded.
                    return new WriteableBitmap(32, 32, 90, 90, PixelFormats.Rgb24, null);
                }
                return BitmapImage;
            }
            else
            {
                return new WriteableBitmap(32, 32, 90, 90, PixelFormats.Rgb24, null);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
