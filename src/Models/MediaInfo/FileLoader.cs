/*
 * Scans a folder tree for camera media and turns it into FileData records. Load lists matching
 * files recursively and splits them by extension. Movies are read first: metadata comes from
 * MpegUtils, and GPS comes from a same-named .LOG file of NMEA RMC sentences. Panoramic JPEGs
 * follow, with EXIF GPS, DateTime and maker-note fields. Most per-file failures skip that file and
 * add a localized error message. Cancellation is rethrown as is, and other exceptions become
 * FileException. Private helpers convert EXIF rationals, degrees-minutes values and UTC times into
 * doubles and local DateTimes.
 */
using GartaVia.Common;
using GartaVia.Common.Exceptions;
using GartaVia.Models.DataBase;
using GartaVia.Properties;
using MpegSpherical;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GartaVia.Models.MediaInfo
{
    public class FileLoader
    {
        /// <summary>
        /// Movie start times count seconds from this UTC epoch; LoadMovies scales them to
        /// milliseconds.
        /// </summary>
        private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);   
        /// <summary>
        /// Matched case-insensitively against the file name only: 00, then six digits, then one of
        /// the extensions. For example, 00012345.mov matches, but 01234567.MOV and 0012345.MOV do
        /// not.
        /// </summary>
        private static string FileRegexPattern = @"^0{2}\d{6}\.(?:MOV|LOG|JPG)$"; // 0x2桁 + 数字6桁　+ 拡張子(MOV|LOG|JPG)
        private static string MovExtention = ".MOV";
        private static string LogExtention = ".LOG";
        private static string JpgExtention = ".JPG";
        /// <summary>
        /// EXIF and NMEA hemisphere letters that make a latitude or longitude negative.
        /// </summary>
        private static string LocationReversalStringLat = "S";
        private static string LocationReversalStringLon = "W";

        // ファイル読み込み ディレクトリを再帰的に探索する
        public static List<string> GetFilesRecursively(string path)
        {
            var files = new List<string>();
            // Only files directly in path are filtered here; matching files in subfolders come
            // from the recursive calls.
            string[] directoryFiles = Array.FindAll(Directory.GetFiles(path), @file => Regex.IsMatch(Path.GetFileName(@file), FileRegexPattern, RegexOptions.IgnoreCase));

            var directories = Directory.GetDirectories(path);
            // Subfolder results are added before this folder's own files, so files from deeper
            // folders come before their parent's files. A folder that cannot be listed makes
            // Directory throw, and Load wraps that in FileException.
            foreach (var directory in directories)
            {
                List<string> list = GetFilesRecursively(directory);
                if (list != null)
                {
                    files.AddRange(list);
                }                
            }
            if (directoryFiles != null)
            {
                files.AddRange(directoryFiles.ToList());
            }

            return files;
        }

        /// <summary>
        ///  指定したディレクトリのmovファイルを読み込み 情報取得してFileData配列化して返す
        /// </summary>
        /// <param name="path">対象のディレクトリ</param>
        /// <param name="cToken">CancellationToken（キャンセルで使用）</param>
        /// <param name="errorMessages">ファイル読み込みに失敗したときのエラーメッセージ</param>
        /// <returns>List<FileData>型 ファイルのデータモデル化したリスト</returns>
        public static List<FileData> Load(string path, out List<string> errorMessages, CancellationToken? cToken = null)
        {
            var filesReadResult = new List<FileData>();
            errorMessages = new List<string>();
            try
            {  // ファイルからデータ読み込み
               // 再帰的に指定したディレクトリを取得する
                List<string> paths = GetFilesRecursively(path);
                // 該当するファイルパス抽出
                List<string> moviePaths = paths.Where(x => Path.GetFileName(x).EndsWith(MovExtention, StringComparison.OrdinalIgnoreCase)).ToList();
                // The regex already limits extensions, so every listed path lands in exactly one
                // of these three lists.
                List<string> logPaths = paths.Where(x => Path.GetFileName(x).EndsWith(LogExtention, StringComparison.OrdinalIgnoreCase)).ToList();
                List<string> jpgPaths = paths.Where(x => Path.GetFileName(x).EndsWith(JpgExtention, StringComparison.OrdinalIgnoreCase)).ToList();

                // Cancellation is checked once after the directory walk, then once per added file
                // inside each loader.
                cToken?.ThrowIfCancellationRequested();


                // Movie errors come first and picture errors are appended. The combined list
                // replaces the empty one assigned above, so the out value is always a list.
                List<string> errors;
                // 動画ファイル読み込み
                filesReadResult.AddRange(LoadMovies(moviePaths, logPaths, out errors, cToken));
                // パノラマ画像ファイルの読み込み
                List<string> pictureErrors;
                filesReadResult.AddRange(LoadPictures(jpgPaths, out pictureErrors, cToken));
                errors.AddRange(pictureErrors);
                // エラーメッセージ格納
                errorMessages = errors;

            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is rethrown unwrapped so callers can tell it apart from a read
                // failure. Any other exception, for example from directory listing, becomes
                // FileException.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new FileException("Failed to read file.", ex);
            }


            return filesReadResult;
        }

        /// <summary>
        ///  指定したディレクトリのmovファイルを読み込み 情報取得してFileData配列化して返す
        /// </summary>
        /// <param name="paths">対象のファイルパス</param>
        /// <param name="logs">対象のログファイルパス</param>
        /// <param name="cToken">CancellationToken（キャンセルで使用）</param>
        /// <param name="errorMessages">ファイル読み込みに失敗したときのエラーメッセージ</param>
        /// <returns>List<FileData>型 ファイルのデータモデル化したリスト</returns>
        private static List<FileData> LoadMovies(List<string> paths, List<string> logs, out List<string> errorMessages, CancellationToken? cToken = null)
        {
            // 処理結果格納リスト
            var filesReadResult = new List<FileData>();
            errorMessages = new List<string>();

            foreach (string path in paths)
            {
                // 処理結果格納モデル
                FileData fileResult = new FileData();
                fileResult.FileType = (int)FileType.MOVIE;
                MpegUtils mpeg = new MpegUtils(path);
 
                // 撮影日、サムネイル画像、撮影タイプ 取得 & セット
                try
                {
                    var tagsData = mpeg.parseTags();
                    // startTime is scaled by 1000 into milliseconds. The epoch is UTC, so
                    // ToLocalTime shifts the result into the machine's time zone.
                    long startTime = tagsData.startTime * 1000;
                    // Converted to local time, as the photo and log timestamps are.
                    var recDateTime = unixEpoch + TimeSpan.FromMilliseconds(startTime);
                    fileResult.RecDate = recDateTime.ToLocalTime();
                    fileResult.RecType = (int)tagsData.recKind;
                    // RecType is assigned before this check, but the throw discards fileResult.
                    // The catch reports the path and moves to the next file, so a movie with
                    // unreadable tags never reaches the result.
                    if (tagsData.recKind == -1)
                    {
                        // エラーチェック
                        throw new Exception("rekKindのパースに失敗しました。");
                    }
                    // ThumbnailSize sets the length of the longer side; a null thumbnail gives a
                    // null Thumb.
                    fileResult.Thumb = FileLoader.ResizeImageThumbnail(tagsData.thumbnail, Settings.Default.ThumbnailSize); ;
                }
                catch (Exception)
                {
                    // メタデータが見つかりません
                    errorMessages.Add(string.Format(Properties.Languages.ErrorMessageMetadataNotfound, path));
                    continue;  // 以降の処理はせず、次のループへ
                }

                // ファイル名取得 & セット
                fileResult.FileName = Path.GetFileName(path);
                // ファイルパス取得 & セット
                fileResult.FilePath = path;
                // 長さ取得 & セット
                fileResult.PlaybackDurationMillis = mpeg.getDuration();
                // 解像度取得&セット
                fileResult.Resolution = mpeg.GetFrameSize();

                // 撮影場所取得 & セット
                // RNO、緯度、経度　取得 & セット
                string logPath = Path.ChangeExtension(path, LogExtention);
                // The log is found only when it sits beside the movie with the same name and an
                // upper-case .LOG extension, because ChangeExtension writes .LOG and List.Contains
                // compares paths exactly. Duration and frame size above are read outside any try,
                // so an exception there ends Load with FileException.
                if (logs.Contains(logPath))
                {
                    try
                    {
                        // Any exception from GetLog, such as a non-numeric RNO or an impossible
                        // RMC date, drops the whole log for this movie. RNONumber and Locations
                        // then keep their defaults.
                        var logData = GetLog(logPath);
                        fileResult.RNONumber = logData.RNO;
                        fileResult.Locations = logData.Locations;
                    }
                    catch (Exception)
                    {
                        // GPSログ情報が取れなくても最低限動作させる
                    }
                }
                if (!fileResult.RecDate.HasValue)
                {
                    // 撮影日時が取れなかった場合はファイルのタイムスタンプで代用
                    var fileInfo = new FileInfo(path);                    
                    fileResult.RecDate = fileInfo.LastWriteTime;
                }
                filesReadResult.Add(fileResult);

                // This is reached only after a file is added; files skipped by continue do not
                // check for cancellation.
                cToken?.ThrowIfCancellationRequested();
            }



            return filesReadResult;
        }

        /// <summary>
        ///  パノラマ画像ファイルを読み込み 情報取得してFileData配列化して返す
        /// </summary>
        /// <param name="paths">画像ファイルのパス</param>
        /// <param name="cToken">CancellationToken（キャンセルで使用）</param>
        /// <param name="errorMessages">ファイル読み込みに失敗したときのエラーメッセージ</param>
        /// <returns>List<FileData>型 ファイルのデータモデル化したリスト</returns>
        private static List<FileData> LoadPictures(List<string> paths, out List<string> errorMessages, CancellationToken? cToken = null)
        {
            // 処理結果格納リスト
            var filesReadResult = new List<FileData>();
            errorMessages = new List<string>();

            foreach (string path in paths)
            {
                FileData fileResult = new FileData();

                // 独自定義EXIF情報取得
                FileLoader.ExifInfo exifInfo;
                try
                {
                    // GetExifFromPath opens the image once here, and the thumbnail block below
                    // opens it a second time.
                    exifInfo = FileLoader.GetExifFromPath(path);
                }
                catch (Exception)
                {
                    // An unreadable photo or a short tag has no RecType, so it is reported below.
                    exifInfo = new FileLoader.ExifInfo();
                }
                // Only a maker-note RecType of exactly 0 is accepted. A missing maker note or any
                // other value reports ErrorMessageExifNotFound and skips the file.
                if (exifInfo.RecType == null || exifInfo.RecType != 0 )
                {
                    // パノラマ形式でない場合はスキップ
                    errorMessages.Add(string.Format(Properties.Languages.ErrorMessageExifNotFound, path));
                    continue;
                }
                fileResult.FileType = (int)FileType.PICTURE;
                // A picture has no movie recording type.
                fileResult.RecType = (int)RecType.NONE;

                fileResult.FileName = Path.GetFileName(path);
                fileResult.FilePath = path;
                fileResult.Title = exifInfo.Title;
                // TimeStamp is already local time, taken from the GPS date and time or else from
                // the DateTime tag.
                fileResult.RecDate = exifInfo.TimeStamp;
                // EXIFにタイムスタンプ情報が無ければファイルのタイムスタンプを使用する。
                if (!fileResult.RecDate.HasValue)
                {
                    var fileInfo = new FileInfo(path);
                    fileResult.RecDate = fileInfo.LastWriteTime;
                }
                // 画像の再生時間はnull
                fileResult.PlaybackDurationMillis = null;
                // サムネイル作成
                try
                {
                    // Resolution takes the bitmap height in pixels. If the image cannot be decoded
                    // here, the file is kept with Thumb and Resolution unset.
                    using (Bitmap bitmap = new Bitmap(path))
                    {
                        fileResult.Thumb = FileLoader.ResizeImageThumbnail(bitmap, Settings.Default.ThumbnailSize);
                        fileResult.Resolution = bitmap.Size.Height;
                    }
                }
                catch (Exception)
                {
                    // サムネが作れない場合もスキップしない。

                }
                // ロケーションデータ作成
                LocationData ld = new LocationData();
                ld.FileId = 0;
                // A southern latitude or western longitude is negated; for example, Lat 35.5 with
                // LatDir S becomes -35.5. A missing coordinate stays null, because negating a null
                // double? gives null.
                ld.Lat = LocationReversalStringLat.Equals(exifInfo.LatDir) ? -exifInfo.Lat:exifInfo.Lat;
                ld.Lon = LocationReversalStringLon.Equals(exifInfo.LonDir) ? -exifInfo.Lon:exifInfo.Lon;

                ld.Speed = exifInfo.Speed;
                ld.TimeStamp = exifInfo.TimeStamp;

                // Each picture carries exactly one location entry, even when all of its fields are
                // null.
                fileResult.Locations = new List<LocationData> { ld };

                filesReadResult.Add(fileResult);

                cToken?.ThrowIfCancellationRequested();
            }



            return filesReadResult;
        }


        /// <summary>
        ///  撮影場所を表示するときに使うマップ上のピンに表示するサムネイルを作る
        /// </summary>
        /// <param name="source">ソース</param>
        /// <param name="toSize">サムネの大きさ指定</param>
        /// <returns>サムネイル画像</returns>
        private static Bitmap ResizeImageThumbnail(Bitmap source, int toSize)
        {
            // A null source, such as a movie without a thumbnail, gives a null result rather than
            // an exception.
            if (source == null)
            {
                return null;
            }
            // 長い辺をこのサイズにして圧縮 thumbnailSizeで指定
            Size sourceSize = source.Size;
            int maxSide = Math.Max(sourceSize.Width, sourceSize.Height);

            // Scales so the longer side becomes toSize, enlarging small images as well. For
            // example, 1920x960 with toSize 160 gives a rate of 1/12 and a size of 160x80. The int
            // casts truncate toward zero.
            double compRate = (double)toSize / maxSide;
            // サイズ上書き
            Size newSize = new Size
            {
                Width = (int)(sourceSize.Width * compRate),
                Height = (int)(sourceSize.Height * compRate)
            };
            // GetThumbnailImage needs an abort callback; this one never aborts, and IntPtr.Zero is
            // the callback data the method requires.
            return (Bitmap)source.GetThumbnailImage(newSize.Width, newSize.Height, () => false, IntPtr.Zero);
        }

        /// <summary>
        /// A null property means the tag was absent. GetExifFromPath fills these, and LoadPictures
        /// turns them into FileData and LocationData.
        /// </summary>
        private class ExifInfo
        {
            public string Title { get; set; }
            public int? RecType { get; set; }
            public double? Lat { get; set; }
            public string LatDir { get; set; }
            public double? Lon { get; set; }
            public string LonDir { get; set; }
            public double? Speed { get; set; }
            public DateTime? TimeStamp { get; set; }
        }

        /// <summary>
        /// Walks the image's property items and keeps only known tags. Most tags count only with
        /// the expected EXIF type, 2 for ASCII and 5 for RATIONAL; DateTime and MakerNote are taken
        /// regardless of type. GPS time is held in second and combined with the GPS date after the
        /// loop.
        /// </summary>
        private static ExifInfo GetExifFromPath(string path)
        {
            var exifInfo = new ExifInfo();
            string dateStr = null;
            string timeStr = null;
            double second = 0.0;
            using (Bitmap b = new Bitmap(path))
            {
                foreach (PropertyItem p in b.PropertyItems)
                {
                    if ((p.Id == 0x010E) && (p.Type == 2)) // imageDescription
                    {
                        string val = ParseExifASCIIValue(p.Value);
                        exifInfo.Title = val;
                    }
                    else if ((p.Id == 0x0001) && (p.Type == 2)) // latitudeRef
                    {
                        string val = ParseExifASCIIValue(p.Value);
                        exifInfo.LatDir = val;
                    }
                    else if ((p.Id == 0x0002) && (p.Type == 5)) // latitude
                    {
                        double val = ParseExifLocationValue(p.Value, p.Len);
                        exifInfo.Lat = val;
                    }
                    else if ((p.Id == 0x0003) && (p.Type == 2)) // longitudeRef
                    {
                        string val = ParseExifASCIIValue(p.Value);
                        exifInfo.LonDir = val;
                    }
                    else if ((p.Id == 0x0004) && (p.Type == 5)) // longitude
                    {
                        double val = ParseExifLocationValue(p.Value, p.Len);
                        exifInfo.Lon = val;
                    }
                    else if ((p.Id == 0x0007) && (p.Type == 5)) // timestamp
                    {
                       // Hours, minutes and seconds become seconds of the day; for example, 12/1,
                       // 30/1 and 15/1 give 45015.
                       double val = ParseExifTimeValue(p.Value, p.Len);
                        second = val;

                    }
                    else if ((p.Id == 0x000D) && (p.Type == 5)) // speed
                    {
                        double val = ParseExifSingleRationalValue(p.Value);
                        exifInfo.Speed = val;
                    }
                    else if ((p.Id == 0x001D) && (p.Type == 2)) // datestamp
                    {
                        dateStr = ParseExifASCIIValue(p.Value);
                    }
                    else if (p.Id == 0x0132) // DateTime ※GPS日付が取得できない場合はこれを使う　
                    {
                        // DateTime is 19 characters in the form yyyy:MM:dd HH:mm:ss. Only the
                        // first 19 bytes are read, and a shorter value throws, which LoadPictures
                        // catches.
                        timeStr = ReadExifStringField(p.Value, 19);
                    }
                    else if (p.Id == 0x927C) // MakerNote 独自定義の情報をパースする
                    {
                        // BitConverter reads in the machine's byte order. The 32-bit value at
                        // offset 22 becomes RecType. A maker note shorter than 26 bytes throws,
                        // and LoadPictures turns that into a skipped file.
                        var version = BitConverter.ToInt16(p.Value, 14);
                        int recType = BitConverter.ToInt32(p.Value, 22);
                        exifInfo.RecType = recType;
                    }
                }
            }
            // The GPS date wins whenever it is present. If it is present but unparseable, no time
            // is set at all, because the DateTime tag is tried only when the GPS date is absent.
            if (!string.IsNullOrEmpty(dateStr))
            {
                DateTime dt;
                if (DateTime.TryParseExact(dateStr, "yyyy:MM:dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dt))
                {
                    // GPS date plus GPS time is UTC, so the kind is set to Utc before converting
                    // to local. With no GPS time tag, second stays 0 and midnight is used.
                    dt = dt.AddSeconds(second);
                    dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                    exifInfo.TimeStamp = dt.ToLocalTime();
                }
            }
            else if (!string.IsNullOrEmpty(timeStr))
            {
                DateTime dt;
                if (DateTime.TryParseExact(timeStr, "yyyy:MM:dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dt))
                {
                    // The parsed value has Unspecified kind, which ToLocalTime treats as UTC, so
                    // it is shifted the same way as the GPS time.
                    exifInfo.TimeStamp = dt.ToLocalTime();
                }
            }

                return exifInfo;
        }

        private static string ParseExifASCIIValue(byte[] value)
        {
            // Trim removes NUL padding at both ends; other characters, including spaces, are kept.
            string val = Encoding.ASCII.GetString(value).Trim('\0');
            return val;
        }

        /// <summary>
        /// Reads the first unsigned rational as numerator over denominator; for example, 125/10
        /// gives 12.5. A zero denominator or fewer than 8 bytes gives 0.0.
        /// </summary>
        private static double ParseExifSingleRationalValue(byte[] value)
        {
            double val = 0.0;
            try
            {
                uint a = BitConverter.ToUInt32(value, 0);
                uint b = BitConverter.ToUInt32(value, 4);
                if (b > 0)
                    val = (double)a / (double)b;
            }
            catch (Exception)
            {
                val = 0.0;
            }
            return val;
        }

        private static double ParseExifLocationValue(byte[] value, int len)
        {
            double val = 0.0;
            try
            {
                // Degree, minute and second rationals sum to decimal degrees; for example, 35/1,
                // 30/1 and 36/1 give 35 + 0.5 + 0.01 = 35.51. Any exception yields 0.0, and the
                // sign is applied later from the reference letter.
                double[] arratVal = ParseExifRationalArrayValue(value, len);
                val = arratVal[0];
                val += arratVal[1] / 60.0;
                val += (arratVal[2] / 60.0) / 60.0;
            }
            catch (Exception)
            {
                val = 0.0;
            }
            return val;
        }

        private static double ParseExifTimeValue(byte[] value, int len)
        {
            double val = 0.0;
            try
            {
                // Any exception here yields 0.0, which GetExifFromPath treats as midnight.
                double[] arratVal = ParseExifRationalArrayValue(value, len);
                val = arratVal[0] * 60.0 * 60.0;
                val += arratVal[1] * 60.0;
                val += arratVal[2];
            }
            catch (Exception)
            {
                val = 0.0;
            }
            return val;
        }

        /// <summary>
        /// len is the tag's byte length, and each rational takes 8 bytes. A len of 24 fills the
        /// three slots, while a smaller len leaves trailing slots at 0.0. More than three rationals
        /// run past the array and throw, which both callers turn into 0.0.
        /// </summary>
        private static double[] ParseExifRationalArrayValue(byte[] value, int len)
        {
            double[] val = new double[3];
            for (int i = 0; i < len / 8; i++)
            {
                uint a = BitConverter.ToUInt32(value, i * 8);
                uint b = BitConverter.ToUInt32(value, i * 8 + 4);
                double d = 0.0;
                if (b > 0)
                    d = (double)a / (double)b;
                val[i] = d;
            }
            return val;
        }

        private static string ReadExifStringField(byte[] value, int length)
        {
            // Exactly length bytes are decoded as ASCII, with no trimming of NUL or spaces.
            string val = Encoding.ASCII.GetString(value, 0, length);
            return val;
        }

        /// <summary>
        /// Reads the 4 bytes at offset 12 of the box data as a big-endian int. Reversing them
        /// before BitConverter gives the right value on little-endian hardware; for example, 00 00
        /// 00 02 becomes 2.
        /// </summary>
        private static int GetRecType(MpegUtils.MpegBox box)
        {
            byte[] typeByte = new byte[4];
            Array.Copy(box.data, 12, typeByte, 0, 4);
            var res = BitConverter.ToInt32(typeByte.Reverse().ToArray(), 0);        
            return res;
        }

        /// <summary>
        /// Result of GetLog. RNO stays 0 if no RNO line is seen, and Locations starts empty, so
        /// callers never see null.
        /// </summary>
        private class LogData
        {
            public int RNO;
            public DateTime? TimeStamp;
            public List<LocationData> Locations = new List<LocationData>();
        }

        private static LogData GetLog(string path)
        {
            LogData result = new LogData();
            // The log is read as Shift_JIS text one line at a time; the return inside the using
            // still disposes the reader.
            using (var sr = new StreamReader(path, Encoding.GetEncoding("Shift_JIS")))
            {
                // ストリーム末尾まで繰り返す
                while (!sr.EndOfStream)
                {
                    // ファイルを 1 行ずつ読み込む
                    string line = sr.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Lines containing = are key=value pairs and are never treated as NMEA
                        // sentences. A value that itself contains = splits into three parts and is
                        // ignored.
                        if (line.IndexOf("=") >= 0)
                        {
                            //  =含む文字列はイコールで文字を分割、keyとvalに
                            //　keyがRNOと同じならRNO UTCと同じならtimestampに変換
                            var sp = line.Split('=');
                            if (sp.Count() == 2)
                            {
                                var key = sp[0];
                                var val = sp[1];
                                if (key.Equals("RNO") && !string.IsNullOrEmpty(val))
                                {
                                    // int.Parse throws on a non-numeric RNO, which aborts the
                                    // whole log read in LoadMovies.
                                    result.RNO = int.Parse(val);
                                }
                                else if (key.Equals("UTC") && !string.IsNullOrEmpty(val))
                                {
                                    DateTime dt;
                                    // The UTC line uses dots in the date and is taken as UTC
                                    // before conversion to local time. An unparseable value leaves
                                    // TimeStamp null.
                                    if (DateTime.TryParseExact(val, "yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dt))
                                    {
                                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                        result.TimeStamp = dt.ToLocalTime();
                                    }
                                }
                            }
                        }
                        else if (line.StartsWith("$"))
                        {
                            // $から始まる場合はカンマで分割し、
                            // RMCセンテンスの必要な値を利用する
                            var sp = line.Split(',');
                            // Only 13-field sentences whose first field ends in RMC, such as
                            // $GPRMC or $GNRMC, are used. Shorter RMC variants and all other
                            // sentences are ignored.
                            if (sp.Count() == 13 && sp[0].EndsWith("RMC"))
                            {
                                LocationData ld = new LocationData();
                                // With status V the entry is still added, carrying only its
                                // timestamp; coordinates and speed keep their defaults.
                                bool isValid = sp[2].Equals("A");  //　A=Valid報告 V=Invalid報告

                                string dateStr = sp[9];
                                string timeStr = sp[1];
                                // Field 9 holds the date as ddmmyy and field 1 the time as
                                // hhmmss.sss.
                                ld.TimeStamp = GetTimeStampFromRMCFormattedString(dateStr, timeStr);
                                if (isValid)
                                {
                                    string latStr = sp[3];
                                    string latDir = sp[4];
                                    // The hemisphere letter S (or W for longitude) negates the
                                    // degrees.
                                    ld.Lat = GetLocationDegreeFromRMCFormattedString(latStr, LocationReversalStringLat.Equals(latDir));

                                    string lonStr = sp[5];
                                    string lonDir = sp[6];
                                    ld.Lon = GetLocationDegreeFromRMCFormattedString(lonStr, LocationReversalStringLon.Equals(lonDir));

                                    double speed = 0.0;
                                    // Parsed with the invariant culture, as NMEA writes "12.5" in
                                    // every locale. Speed stays in knots, as the RMC sentence
                                    // gives it.
                                    if (double.TryParse(sp[7], NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
                                    {
                                        ld.Speed = speed;
                                    }
                                    else
                                    {
                                        ld.Speed = null;
                                    }
                                }
                                result.Locations.Add(ld);
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// RMCフォーマットの緯度 or 経度の情報を度に計算しなおす
        /// RMCフォーマット
        /// $GPRMC,[時刻],[Status],[緯度],[緯度符号],[経度],[経度符号],[速度],[方位],[日付],[磁気偏差],[磁気偏差方向],[モード],[チェックサム]
        /// ・[時刻]…　hhmmss.sss
        /// ・[Status]…A=Valid報告 V=Invalid報告
        /// ・[緯度]…ddmm.mmmm形式
        /// ・[緯度符号]…N=北緯 S=南緯
        /// ・[速度]…ノットで出力される
        /// ・[日付]…ddmmyy形式
        /// </summary>
        private static double? GetLocationDegreeFromRMCFormattedString(string str, bool reversal)
        {
            // Parsing uses the invariant culture, the same as the speed field.
            double data;
            // Example: 3530.1234 gives floor(35.301234) = 35 degrees plus 30.1234 / 60 = 0.50206,
            // so 35.50206. Longitudes in dddmm.mmmm work the same way. An empty or non-numeric
            // field returns null.
            if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out data))
            {
                double result = 0.0;
                result = Math.Floor(data / 100);
                result = result + (data - result * 100) / 60;

                return reversal ? -result : result;
            }
            return null;
        }
        private static DateTime? GetTimeStampFromRMCFormattedString(string dateStr, string timeStr)
        {
            DateTime dateObj;
            double date = 0.0;
            if (double.TryParse(dateStr, NumberStyles.Float, CultureInfo.InvariantCulture, out date))
            {
                // ddmmyy is read as a number: d is the first two digits, m the middle two, and the
                // last two plus 2000 the year, so years run from 2000 to 2099. An impossible day
                // or month makes the DateTime constructor throw, which ends GetLog.
                int d = (int)Math.Floor(date / 10000);
                int m = (int)Math.Floor((date - d * 10000) / 100);
                int y = (int)date - d * 10000 - m * 100 + 2000;
                dateObj = new DateTime(y, m, d);
            }
            else
            {
                return null;
            }
            double time = 0.0;
            if (double.TryParse(timeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                // Example: 123045.50 gives h 12, i 30 and s 45.5, so fractional seconds survive
                // AddSeconds.
                int h = (int)Math.Floor(time / 10000);
                int i = (int)Math.Floor((time - h * 10000) / 100);
                double s = time - h * 10000 - i * 100;
                dateObj = dateObj.AddHours(h);
                dateObj = dateObj.AddMinutes(i);
                dateObj = dateObj.AddSeconds(s);
            }
            else
            {
                return null;
            }
            dateObj = DateTime.SpecifyKind(dateObj, DateTimeKind.Utc); ;//世界標準時
            dateObj = dateObj.ToLocalTime(); // ローカルタイムに変換
            return dateObj;
        }
    }
}
