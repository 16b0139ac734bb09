using System;
using System.Collections.Generic;
using System.Linq;
using GartaVia.Models.DataBase;
using Xunit;

namespace GartaVia.Tests
{
    public class DBManagerTests
    {
        static FileData File(string name, int fileType, int recType, params double[] lats) => new FileData
        {
            FileType = fileType, RecType = recType, FileName = name, FilePath = "/card/" + name,
            RecDate = new DateTime(2020, 3, 5, 10, 22, 3), PlaybackDurationMillis = fileType == 0 ? 61500 : (long?)null,
            RNONumber = 12, Resolution = 2880,
            Locations = lats.Select(l => new LocationData { Lat = l, Lon = 139.75, Speed = 1.5, TimeStamp = new DateTime(2020, 3, 5) }).ToList(),
        };

        [Fact]
        public void InsertFindAndDelete()
        {
            Assert.True(DBManager.InitDatabase());
            var movie = File("00000001.MOV", 0, 2, 35.5, 35.6);
            var photo = File("00000003.JPG", 1, -1, -35.5);
            Assert.True(DBManager.InsertFiles(new List<FileData> { movie, File("00000002.MOV", 0, 1), photo }));

            var all = DBManager.FindFiles(-1, -1);
            Assert.Equal(new[] { "00000001.MOV", "00000002.MOV", "00000003.JPG" }, all.Select(f => f.FileName));
            var found = all[0];
            Assert.Equal(movie.Id, found.Id);
            Assert.Equal(new object[] { 0, 2, "/card/00000001.MOV", 61500L, 12, 2880, new DateTime(2020, 3, 5, 10, 22, 3) },
                new object[] { found.FileType, found.RecType, found.FilePath, found.PlaybackDurationMillis, found.RNONumber, found.Resolution, found.RecDate });
            Assert.Equal(new[] { 35.5, 35.6 }, found.Locations.Select(l => Math.Round(l.Lat.Value, 4)));
            Assert.Null(all[1].Locations);
            Assert.Null(all[2].PlaybackDurationMillis);

            Assert.Equal(new[] { "00000001.MOV", "00000002.MOV" }, DBManager.FindFiles(0, -1).Select(f => f.FileName));
            Assert.Equal(new[] { "00000002.MOV" }, DBManager.FindFiles(0, 1).Select(f => f.FileName));
            Assert.Equal(new[] { "00000003.JPG" }, DBManager.FindFiles(-1, -1).Where(f => f.FileType == 1).Select(f => f.FileName));

            Assert.True(DBManager.DeleteFiles(new List<int> { movie.Id, photo.Id }));
            Assert.Equal(new[] { "00000002.MOV" }, DBManager.FindFiles(-1, -1).Select(f => f.FileName));
            Assert.Empty(DBManager.FindLocations(movie.Id));
            Assert.Empty(DBManager.FindLocations(photo.Id));
        }

        [Fact]
        public void InsertFiles_EmptyList_ReturnsFalse()
        {
            Assert.False(DBManager.InsertFiles(new List<FileData>()));
            Assert.False(DBManager.InsertFiles(null));
        }
    }
}
