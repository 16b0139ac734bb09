/*
 * Picks a category icon for a multi-binding from a file type, a recording type and an optional
 * selection flag, and builds a pack URI into the application's Resources folder. A selected icon
 * uses the same file name with an _ON suffix. A wrong value count, a wrong type or a combination
 * with no icon gives null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using GartaVia.Models.DataBase;

namespace GartaVia.Common.Converters
{
    /// <summary>
    /// カテゴリアイコンのコンバータ。
    /// </summary>
    class CategoryIconBitmapSourceConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only two or three values are accepted, and the third is the optional selection
            // state.
            if (values == null || ((values.Count() != 2) && (values.Count() != 3)))
            {
                return null;
            }

            FileType fileTypeId;
            RecType recTypeId;

            // The values may arrive as the enums themselves or as ints. Ints are accepted only
            // when each is a defined member of its enum, so an out-of-range number gives null
            // rather than an undefined enum value.
            if (values[0] is FileType && values[1] is RecType)
            {
                fileTypeId = (FileType)values[0];
                recTypeId = (RecType)values[1];
            }
            else if (values[0] is int && values[1] is int && Enum.IsDefined(typeof (FileType), values[0]) && Enum.IsDefined(typeof(RecType), values[1]))
            {
                fileTypeId = (FileType)values[0];
                recTypeId = (RecType)values[1];
            }
            else
            {
                return null;
            }

            //If don't have isSelectedState, is false
            bool isSelected = false;
            if (values.Count() == 3 && values[2] is bool)
            {
                isSelected = (bool)values[2];
            }
            // For example, MOVIE with CRASH and a true third value gives Resources/Crash_ON.png.
            // With no third value, or a non-bool one, it gives Crash.png.
            string isSelectedStr = isSelected ? "_ON" : string.Empty;

            // The NONE/NONE pair selects the All icon and is checked before the switch below.
            if (fileTypeId == FileType.NONE && recTypeId == RecType.NONE)
            {
                return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/All" + isSelectedStr + ".png"));
            }

            switch(fileTypeId)
            {
                case FileType.MOVIE:
                    switch (recTypeId)
                    {
                        case RecType.GENERAL:
                            return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/General" + isSelectedStr + ".png"));
                        case RecType.CRASH:
                            return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/Crash" + isSelectedStr + ".png"));
                        case RecType.PARKING:
                            return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/Parking" + isSelectedStr + ".png"));
                        case RecType.MANUAL:
                            return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/Manual" + isSelectedStr + ".png"));
                        case RecType.GPS:
                            return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/GPS" + isSelectedStr + ".png"));
                    }
                    // A movie whose recording type is not listed above leaves the switch here and
                    // ends in null.
                    break;
                // A picture uses one icon whatever its recording type.
                case FileType.PICTURE:
                    return new BitmapImage(new Uri("pack://application:,,,/GartaVia;component/Resources/Picture" + isSelectedStr +".png"));
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
