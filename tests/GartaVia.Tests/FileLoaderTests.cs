/*
 * Exercises FileLoader.Load on temporary folders of generated card files: movies with and without
 * GPS logs, panorama JPEGs, and broken or foreign files. The tests check the FileData fields read,
 * which files are dropped with an error naming them, the rules for log lines, movies over 2 GB or
 * cut short loading without hanging, and a FileException for a missing folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaVia.Models.DataBase;
using GartaVia.Models.MediaInfo;
using Xunit;
using static GartaVia.Tests.TestData;

namespace GartaVia.Tests
{
    public class FileLoaderTests
    {
        [Fact]
        public void Load_ReadsMoviesWithLogsAndPanoramas_AndSkipsBrokenFiles()
        {
            var folder = NewFolder();
            // Subfolders are searched: the movie and its log sit in DCIM, and the loaded FilePath
            // points there.
            var sub = Directory.CreateDirectory(Path.Combine(folder, "DCIM")).FullName;
            File.WriteAllBytes(Path.Combine(sub, "00000001.MOV"), Movie(Box("udta", Tags(1583370123, 2, Jpeg(320, 160)))));
            File.WriteAllLines(Path.Combine(sub, "00000001.LOG"), new[]
            {
                "RNO=12",
                "UTC=2020.03.05 01:02:03",
                "$GPRMC,012203.00,A,3530.6000,N,13945.0000,E,12.5,0.0,050320,,,A*00",
                "$GPRMC,012204.00,V,,,,,,,050320,,,N*00",
            });
            // These files cause the three errors: a movie whose udta has no TAGS box, the panorama
            // built with kind 1, and a .JPG that is not JPEG. notes.txt is skipped without any
            // error.
            File.WriteAllBytes(Path.Combine(folder, "00000002.MOV"), Movie(Box("udta", Box("free", new byte[4]))));
            File.WriteAllBytes(Path.Combine(folder, "00000003.JPG"), Panorama(0, true));
            File.WriteAllBytes(Path.Combine(folder, "00000004.JPG"), Panorama(1, true));
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a card file");
            File.WriteAllText(Path.Combine(folder, "00000011.JPG"), "not a JPEG");

            var files = FileLoader.Load(folder, out List<string> errors);

            Assert.Equal(new[] { "00000001.MOV", "00000003.JPG" }, files.Select(f => f.FileName));
            var movie = files[0];
            Assert.Equal(0, movie.FileType);
            Assert.Equal(2, movie.RecType);
            // Both the tag's Unix time 1583370123 and the log's UTC line are 01:02:03 UTC, which
            // is 10:02:03 at UTC+9.
            Assert.Equal(new DateTime(2020, 3, 5, 10, 2, 3), movie.RecDate);
            Assert.Equal(61500, movie.PlaybackDurationMillis);
            Assert.Equal(2880, movie.Resolution);
            Assert.Equal(12, movie.RNONumber);
            Assert.Equal(Path.Combine(sub, "00000001.MOV"), movie.FilePath);
            Assert.Equal(new[] { 160, 80 }, new[] { movie.Thumb.Width, movie.Thumb.Height });
            Assert.Equal(2, movie.Locations.Count);
            // 3530.6000 is 35 + 30.6/60 = 35.51, and 13945.0000 is 139 + 45/60 = 139.75.
            Assert.Equal(35.51, movie.Locations[0].Lat.Value, 6);
            Assert.Equal(139.75, movie.Locations[0].Lon.Value, 6);
            Assert.Equal(12.5, movie.Locations[0].Speed);
            // The fix time 012203.00 is 01:22:03 UTC, which is 10:22:03 at UTC+9.
            Assert.Equal(new DateTime(2020, 3, 5, 10, 22, 3), movie.Locations[0].TimeStamp);
            // an invalid fix keeps its time and has no position
            Assert.Null(movie.Locations[1].Lat);
            Assert.Equal(new DateTime(2020, 3, 5, 10, 22, 4), movie.Locations[1].TimeStamp);

            var photo = files[1];
            Assert.Equal(1, photo.FileType);
            Assert.Equal(-1, photo.RecType);
            Assert.Equal("Sea view", photo.Title);
            Assert.Null(photo.PlaybackDurationMillis);
            Assert.Equal(32, photo.Resolution);
            // GPS date and time are UTC, shown in local time (TZ is Asia/Tokyo)
            Assert.Equal(new DateTime(2020, 3, 5, 21, 34, 56), photo.RecDate);
            var point = photo.Locations.Single();
            Assert.Equal(-35.51, point.Lat.Value, 6);
            Assert.Equal(-139.75, point.Lon.Value, 6);
            Assert.Equal(42.5, point.Speed);

            Assert.Equal(3, errors.Count);
            Assert.Contains(errors, e => e.Contains("00000002.MOV"));
            Assert.Contains(errors, e => e.Contains("00000004.JPG"));
            Assert.Contains(errors, e => e.Contains("00000011.JPG"));
        }

        [Fact]
        public void Load_PhotoWithoutGpsDate_UsesExifDateTime()
        {
            var folder = NewFolder();
            File.WriteAllBytes(Path.Combine(folder, "00000005.JPG"), Panorama(0, false));

            var photo = FileLoader.Load(folder, out _).Single();

            Assert.Equal(new DateTime(2019, 1, 2, 12, 4, 5), photo.RecDate);
        }

        [Fact]
        public void Load_LogRules()
        {
            var folder = NewFolder();
            // Zero time, record type 1 and empty thumbnail bytes; the empty thumbnail leaves Thumb
            // null, as asserted below.
            File.WriteAllBytes(Path.Combine(folder, "00000006.MOV"), Movie(Box("udta", Tags(0, 1, new byte[0]))));
            // RNO=7 is read even though A=B=C follows it. The GGA line is skipped, the RMC without
            // a checksum has 13 fields and gives the one point, and the last RMC has only 11
            // fields and is skipped.
            File.WriteAllLines(Path.Combine(folder, "00000006.LOG"), new[]
            {
                "RNO=7",
                "A=B=C",
                "$GPGGA,012203.00,3530.6000,S,13945.0000,W,1,08,0.9,545.4,M,46.9,M,,*47",
                "$GPRMC,012203.00,A,3530.6000,S,13945.0000,W,1.0,0.0,050320,,,A",
                "$GPRMC,012203.00,A,3530.6000,S,13945.0000,W,1.0,0.0,050320,A*00",
            });
            // RNO=x is not a number, so this whole log is dropped, its valid RMC included:
            // RNONumber stays 0 and Locations stays null.
            File.WriteAllBytes(Path.Combine(folder, "00000007.MOV"), Movie(Box("udta", Tags(0, 1, new byte[0]))));
            File.WriteAllLines(Path.Combine(folder, "00000007.LOG"), new[]
            {
                "$GPRMC,012203.00,A,3530.6000,N,13945.0000,E,1.0,0.0,050320,,,A*00",
                "RNO=x",
            });

            // NMEA numbers are read the same under a comma-decimal culture
            var culture = Thread.CurrentThread.CurrentCulture;
            // The finally restores the culture even if Load throws, so later code on this thread
            // keeps its own culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            List<FileData> files;
            try
            {
                files = FileLoader.Load(folder, out _).OrderBy(f => f.FileName).ToList();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // only 13-field RMC sentences count; S and W give negative degrees
            Assert.Equal(7, files[0].RNONumber);
            var point = files[0].Locations.Single();
            Assert.Equal(-35.51, point.Lat.Value, 6);
            Assert.Equal(-139.75, point.Lon.Value, 6);
            Assert.Null(files[0].Thumb);
            // a broken log keeps the movie without its GPS data
            Assert.Equal(0, files[1].RNONumber);
            Assert.Null(files[1].Locations);
        }

        [Fact]
        public void Load_MoviesOver2GBOpenEndedOrTruncated()
        {
            var folder = NewFolder();
            // The last 24 bytes of a generated movie are its mdat box, starting with its 4-byte
            // size; both cases below rewrite that box.
            var movie = Movie(Box("udta", Tags(1583370123, 2, Jpeg(320, 160))));
            // moov, then an mdat of 3 GB (a sparse file)
            using (var large = File.Create(Path.Combine(folder, "00000008.MOV")))
            {
                large.Write(movie, 0, movie.Length - 24);
                // 3L << 30 is 3,221,225,472 and does not fit an int; the unchecked cast keeps the
                // low 32 bits, which are the right size field only when read as unsigned.
                large.Write(BE32(unchecked((int)(3L << 30))).Concat(Encoding.ASCII.GetBytes("mdat")).ToArray(), 0, 8);
                // SetLength makes the file as long as the box claims without writing the data.
                large.SetLength(movie.Length - 24 + (3L << 30));
            }
            // no TAGS, and an mdat whose size 0 means "to the end of the file"
            var openEnded = Movie(Box("udta", Box("free", new byte[4])));
            Array.Clear(openEnded, openEnded.Length - 24, 4);
            File.WriteAllBytes(Path.Combine(folder, "00000009.MOV"), openEnded);
            // cut short inside the thumbnail
            File.WriteAllBytes(Path.Combine(folder, "00000010.MOV"), movie.Take(movie.Length - 100).ToArray());

            List<string> errors = null;
            // Load runs as a task so a box walk that never ends fails the test after 20 seconds
            // instead of hanging it.
            var load = Task.Run(() => FileLoader.Load(folder, out errors));

            Assert.True(load.Wait(TimeSpan.FromSeconds(20)), "the box walk did not end");
            var files = load.Result.OrderBy(f => f.FileName).ToList();
            // 00000009 has no TAGS and is reported; the file cut inside its thumbnail still loads
            // with resolution and record type.
            Assert.Equal(new[] { "00000008.MOV", "00000010.MOV" }, files.Select(f => f.FileName));
            Assert.Equal(new[] { 2880, 2880 }, files.Select(f => f.Resolution));
            Assert.Equal(new[] { 2, 2 }, files.Select(f => f.RecType));
            Assert.NotNull(files[0].Thumb);
            Assert.Contains(errors, e => e.Contains("00000009.MOV"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Load_MissingFolder_ThrowsFileException()
        {
            // A folder that does not exist throws FileException rather than returning an empty
            // list.
            Assert.Throws<GartaVia.Common.Exceptions.FileException>(
                () => FileLoader.Load(Path.Combine(NewFolder(), "missing"), out _));
        }
    }
}
