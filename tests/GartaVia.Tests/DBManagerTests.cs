/*
 * Runs DBManager against a temporary folder of generated movies, a GPS log and a panorama, read
 * first by FileLoader. It inserts the files, finds them with and without filters, and deletes
 * them, which also drops their locations; it also checks that inserting an empty list returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaVia.Models.DataBase;
using GartaVia.Models.MediaInfo;
using Xunit;
using static GartaVia.Tests.TestData;

namespace GartaVia.Tests
{
    public class DBManagerTests
    {
        [Fact]
        public void LoadedFiles_InsertFindAndDelete()
        {
            // as MainWindowViewModel.LoadFolder, FetchFiles and DeleteFiles join them
            var folder = NewFolder();
            File.WriteAllBytes(Path.Combine(folder, "00000001.MOV"), Movie(Box("udta", Tags(1583370123, 2, Jpeg(320, 160)))));
            File.WriteAllLines(Path.Combine(folder, "00000001.LOG"), new[]
            {
                "RNO=12",
                "$GPRMC,012203.00,A,3530.6000,N,13945.0000,E,12.5,0.0,050320,,,A*00",
                "$GPRMC,012204.00,A,3536.0000,N,13945.0000,E,12.5,0.0,050320,,,A*00",
            });
            File.WriteAllBytes(Path.Combine(folder, "00000002.MOV"), Movie(Box("udta", Tags(1583370200, 1, Jpeg(320, 160)))));
            File.WriteAllBytes(Path.Combine(folder, "00000003.JPG"), Panorama(0, true));
            var loaded = FileLoader.Load(folder, out _);

            Assert.True(DBManager.InitDatabase());
            Assert.True(DBManager.InsertFiles(loaded));

            var all = DBManager.FindFiles(-1, -1);
            Assert.Equal(new[] { "00000001.MOV", "00000002.MOV", "00000003.JPG" }, all.Select(f => f.FileName));
            var movie = all[0];
            // RecDate comes from the tag's Unix time 1583370123, which is 01:02:03 UTC and so
            // 10:02:03 at the test's UTC+9.
            Assert.Equal(new object[] { 0, 2, Path.Combine(folder, "00000001.MOV"), 61500L, 12, 2880, new DateTime(2020, 3, 5, 10, 2, 3) },
                new object[] { movie.FileType, movie.RecType, movie.FilePath, movie.PlaybackDurationMillis, movie.RNONumber, movie.Resolution, movie.RecDate });
            // NMEA ddmm.mmmm: 3530.6000 gives 35 + 30.6/60 = 35.51, and 3536.0000 gives 35 + 36/60
            // = 35.6; rounding absorbs floating-point error.
            Assert.Equal(new[] { 35.51, 35.6 }, movie.Locations.Select(l => Math.Round(l.Lat.Value, 4)));
            Assert.Null(all[1].Locations);
            Assert.Null(all[2].PlaybackDurationMillis);

            // -1 leaves a filter off. So (0, -1) gives both movies, (0, 1) only the one tagged
            // with record type 1, and (1, -1) only the photo.
            Assert.Equal(new[] { "00000001.MOV", "00000002.MOV" }, DBManager.FindFiles(0, -1).Select(f => f.FileName));
            Assert.Equal(new[] { "00000002.MOV" }, DBManager.FindFiles(0, 1).Select(f => f.FileName));
            Assert.Equal(new[] { "00000003.JPG" }, DBManager.FindFiles(1, -1).Select(f => f.FileName));

            // Deleting also removes the files' locations, so FindLocations returns empty for both
            // the logged movie and the photo.
            Assert.True(DBManager.DeleteFiles(new List<int> { movie.Id, all[2].Id }));
            Assert.Equal(new[] { "00000002.MOV" }, DBManager.FindFiles(-1, -1).Select(f => f.FileName));
            Assert.Empty(DBManager.FindLocations(movie.Id));
            Assert.Empty(DBManager.FindLocations(all[2].Id));
        }

        [Fact]
        public void InsertFiles_EmptyList_ReturnsFalse()
        {
            // An empty list is reported as a failure, not as a success that wrote nothing.
            Assert.False(DBManager.InsertFiles(new List<FileData>()));
        }
    }
}
