/*
 * Maps a row of the files table for LINQ to SQL reads and deletes. DBManager's raw inserts read
 * the same properties. RecDateForSort, RecTimeForSort, Thumb and Locations are not mapped columns:
 * the first two are text sort keys, Thumb converts between ThumbBin and a Bitmap, and Locations
 * holds the file's location rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Drawing;
using System.IO;

namespace GartaVia.Models.DataBase
{
    [Table(Name = "files")]
    public class FileData
    {
        /// <summary>
        /// After InsertFiles succeeds, this holds the _id that the database assigned.
        /// </summary>
        [Column(Name = "_id", CanBeNull = true, IsPrimaryKey = true)]
        public int Id { get; set; }
        [Column(Name = "file_type", DbType = "INT", CanBeNull = false)]
        public int FileType { get; set; }
        [Column(Name = "rec_type", DbType = "INT", CanBeNull = false)]
        public int RecType { get; set; }
        [Column(Name = "file_name", DbType = "NVARCHAR", CanBeNull = false)]
        public string FileName { get; set; }
        [Column(Name = "file_path", DbType = "NVARCHAR", CanBeNull = false)]
        public string FilePath { get; set; }
        [Column(Name = "title", DbType = "NVARCHAR", CanBeNull = true)]
        public string Title { get; set; }
        [Column(Name = "rec_date", DbType = "DateTime", CanBeNull = true)]
        public DateTime? RecDate { get; set; }
        /// <summary>
        /// A fixed-width date text, so string order matches chronological order. Both sort keys are
        /// null when RecDate is null.
        /// </summary>
        public string RecDateForSort { get => this.RecDate?.ToString("yyyyMMdd"); }
        public string RecTimeForSort { get => this.RecDate?.ToString("HHmmss"); }
        [Column(Name = "playback_duration", DbType = "REAL", CanBeNull = true)]
        public long? PlaybackDurationMillis { get; set; }
        [Column(Name = "thumb", DbType = "Binary", CanBeNull = true)]
        public byte[] ThumbBin { get; set; }
        public Bitmap Thumb
        {
            // Every read decodes ThumbBin again and returns a new Bitmap, so repeated reads cost a
            // decode each time. A null ThumbBin gives null.
            get
            {
                if (ThumbBin == null)
                    return null;

                Bitmap bitmap = null;
                using (MemoryStream ms = new MemoryStream(ThumbBin))
                using (Bitmap decoded = new Bitmap(ms))
                {
                    // A copy, since a Bitmap needs its source stream for as long as it is used.
                    bitmap = new Bitmap(decoded);
                }
                return bitmap;
            }
            set
            {
                // Setting null clears the stored bytes. Any other image is encoded to bytes with
                // ImageConverter.
                if (value == null)
                {
                    this.ThumbBin = null;
                    return;
                }
                ImageConverter converter = new ImageConverter();
                this.ThumbBin = (byte[])converter.ConvertTo(value, typeof(byte[]));
            }
        }
        /// <summary>
        /// Not a column. FindFiles fills it only when location rows exist, and InsertFiles reads it
        /// to insert the location rows with their file.
        /// </summary>
        public List<LocationData> Locations { get; set; }
        [Column(Name = "rno_num", DbType = "INT", CanBeNull = false)]
        public int RNONumber { get; set; }
        [Column(Name = "resolution", DbType = "INT", CanBeNull = false)]
        public int Resolution { get; set; }
    }
}
