/*
 * Converts a System.Drawing image into a WPF BitmapImage for data binding. It saves the image as
 * BMP into a memory stream and uses that stream as the bitmap's source. Converting back is not
 * supported.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using AftermathClient.Properties;

namespace AftermathClient
{
    public class ImageConverterWindowsTile : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null image gives a null result, so the bound target shows nothing.
            if (value == null) return null;

            var img = (System.Drawing.Image)value;
            var bmp = new BitmapImage();
            bmp.BeginInit();
            var ms = new MemoryStream();
            img.Save(ms, ImageFormat.Bmp);
            // Rewinds to the start so BitmapImage reads the bytes that were just written.
            ms.Seek(0, SeekOrigin.Begin);
            bmp.StreamSource = ms;
            bmp.EndInit();
            return bmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException(Resources.NotImplemented);
        }

        #endregion
    }
}
