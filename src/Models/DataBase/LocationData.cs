/*
 * Maps a row of the locations table. FileId points to files._id and is set by InsertFiles from the
 * parent file. Id receives the new _id after insert. Lat, Lon, Speed and TimeStamp are nullable,
 * so the columns can stay empty.
 */
using System;
using System.Data.Linq.Mapping;

namespace GartaVia.Models.DataBase
{
    [Table(Name = "locations")]
    public class LocationData
    {
        [Column(Name = "_id", CanBeNull = true, IsPrimaryKey = true)]
        public int Id { get; set; }
        [Column(Name = "file_id", DbType = "INT", CanBeNull = false)]
        public int FileId { get; set; }
        [Column(Name = "lat", DbType = "REAL", CanBeNull = true)]
        public double? Lat { get; set; }
        [Column(Name = "lon", DbType = "REAL", CanBeNull = true)]
        public double? Lon { get; set; }
        [Column(Name = "speed", DbType = "REAL", CanBeNull = true)]
        public double? Speed { get; set; }
        [Column(Name = "timestamp", DbType = "DateTime", CanBeNull = true)]
        public DateTime? TimeStamp { get; set; }

    }
}
