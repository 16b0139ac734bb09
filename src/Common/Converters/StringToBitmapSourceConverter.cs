/*
 * Looks up a bitmap in the application's resources by the bound name and turns it into a WPF
 * image. It saves the bitmap in its own format to memory and decodes that stream. A null or empty
 * name, a missing or non-bitmap resource, or any failure gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace GartaVia.Common.Converters
{
    /// <summary>
    /// 指定した文字列から BitmapSource を作成するコンバータ。
    /// </summary>
    class StringToBitmapSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (path == null || path.Length == 0)
            {
                return null;
            }

            try
            {
                // A missing resource, or one that is not a Bitmap, leaves img null. The Save call
                // below then throws, and the catch returns null.
                var img = ResourceUtil.GetResourcesResource(path) as System.Drawing.Bitmap;

                using (MemoryStream stream = new MemoryStream())
                {
                    img.Save(stream, img.RawFormat);
                    stream.Seek(0, SeekOrigin.Begin);

                    // OnLoad decodes everything now, so the frame outlives the stream that the
                    // using block disposes.
                    BitmapFrame backImg = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    return backImg;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
