/*
 * Turns a System.Drawing bitmap into a WPF image for one-way binding by encoding it as JPEG in
 * memory and decoding that stream as a BitmapFrame. Any value that is not a Bitmap gives null, and
 * so does any failure while encoding or decoding.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace GartaVia.Common.Converters
{
    /// <summary>
    /// 指定した System.Drawing.Bitmap から Windows.Media.Imaging.BitmapSource を作成するコンバータ。
    /// </summary>
    class BitmapToBitmapSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Bitmap bitmap = value as Bitmap;
            if (bitmap == null)
            {
                return null;
            }

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    // The stream is rewound so that BitmapFrame reads the encoded data from its
                    // start rather than from the end Save left it at.
                    stream.Seek(0, SeekOrigin.Begin);

                    // OnLoad reads the whole stream now, so the frame stays usable after the using
                    // block disposes the stream.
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
