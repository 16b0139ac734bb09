/*
 * Maps a resolution constant to a localized display name for one-way binding. Only the two
 * constants below are recognised, and any other int, or any value that is not an int, becomes an
 * empty string.
 */
using System;
using System.Windows.Data;

namespace GartaVia.Common.Converters
{
    /// <summary>
    /// 解像度の定数から、名称を求める。
    /// </summary>
    class ResolutionValueToDisplayNameConverter : IValueConverter
    {
        /// <summary>
        /// The bound int is compared with these exact values: 2880 gives the 4K name and 1440 gives
        /// the Full HD name.
        /// </summary>
        public const int RESOLUTION_4K_SIZE = 2880;
        public const int RESOLUTION_FULL_HD_SIZE = 1440;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is int && (int)value == RESOLUTION_4K_SIZE)
            {
                return GartaVia.Properties.Languages.FileResoulution4K;
            }
            if (value is int && (int)value == RESOLUTION_FULL_HD_SIZE)
            {
                return GartaVia.Properties.Languages.FileResolutionFullHD;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
