/*
 * Adds up the playback durations of the FileData items in a bound list and formats the total as
 * hours, minutes and seconds. It falls back to the localized DefaultTimeString resource when the
 * value is not an IList<object> or when no item is a movie.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using GartaVia.Models.DataBase;

namespace GartaVia.Common.Converters
{
    /// <summary>
    /// IList<FileData>からの再生時間(ミリ秒)から、文字列を生成するコンバータ。
    /// </summary>
    class FileDataListToTotalPlaybackMillisStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(!(value is IList<object>))
            {
                return ResourceUtil.GetLanguagesResource("DefaultTimeString");
            }

            IList<object> fileDatas = (IList<object>)value;
            // This stays true unless at least one item is a movie, but the durations of non-movie
            // FileData items are still added to the sum.
            bool nullResult = true;
            long? sum = fileDatas.Select(o =>
            {
                if (o is FileData)
                {
                    FileData fileData = (FileData)o;
                    if (fileData.FileType == (int)FileType.MOVIE)
                    {
                        nullResult = false;
                    }
                    return fileData.PlaybackDurationMillis;
                }
                return null;
            }).Sum();

            if (nullResult)
            {
                return ResourceUtil.GetLanguagesResource("DefaultTimeString");
            }

            // Ticks型へ変換
            TimeSpan playbackDuration = new TimeSpan(sum.Value * TimeSpan.TicksPerMillisecond);
            // The hh part wraps at 24 hours. For example, 90,000,000 ms is 1 day and 1 hour, and
            // it shows as 01:00:00.
            return playbackDuration.ToString(@"hh\:mm\:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
