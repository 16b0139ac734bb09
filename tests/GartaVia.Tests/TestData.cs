/*
 * Produces the bytes the tests feed to the code under test: big-endian MP4 boxes, the camera's
 * TAGS box, JPEGs with an APP1 EXIF block, and fresh temporary folders. Box is the building block:
 * every MP4 helper nests its children through it, so each size field counts its own header and
 * everything inside. JpegWithExif lays out IFD0, the Exif IFD and the GPS IFD one after another,
 * computing each offset from the sizes before it, and Ifd writes each IFD with its out-of-line
 * values. The assembly attribute above the namespace runs tests one at a time, since they change
 * shared state such as Settings.Default and a shared repository instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GartaVia.Tests
{
    /// <summary>
    /// Builds the card's files in code: MP4 boxes, JPEGs with EXIF, temporary folders.
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// Big-endian bytes on a little-endian machine, where BitConverter yields the low byte
        /// first; MP4 fields are big-endian.
        /// </summary>
        public static byte[] BE32(int value) => BitConverter.GetBytes(value).Reverse().ToArray();
        public static byte[] BE16(short value) => BitConverter.GetBytes(value).Reverse().ToArray();

        public static byte[] Box(string type, params byte[][] content)
        {
            var body = content.SelectMany(c => c).ToArray();
            // The size field counts the 8-byte header too: Box("free", new byte[5]) is 13 bytes,
            // starting 00 00 00 0D, then "free" and five zero bytes.
            return BE32(8 + body.Length).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        /// <summary>
        /// Version, flags, creation and modification time are left as 12 zero bytes, so timescale
        /// and duration fall at body offsets 12 and 16, followed by 80 zero bytes.
        /// </summary>
        public static byte[] Mvhd(int timescale, int duration)
            => Box("mvhd", new byte[12], BE32(timescale), BE32(duration), new byte[80]);

        /// <summary>
        /// 76 zero bytes come before width and height, which are written as 16.16 fixed point: 2880
        /// becomes 2880 &lt;&lt; 16.
        /// </summary>
        public static byte[] Tkhd(int width, int height)
            => Box("tkhd", new byte[76], BE32(width << 16), BE32(height << 16));

        /// <summary>A trak with tkhd and mdia/hdlr of the given handler and minf/stbl/stco.</summary>
        public static byte[] Trak(string handler, params int[] chunkOffsets)
            => Box("trak", Tkhd(2880, 1440),
                Box("mdia", Box("hdlr", new byte[8], Encoding.ASCII.GetBytes(handler), new byte[12]),
                    Box("minf", Box("stbl", Box("stco", new byte[4], BE32(chunkOffsets.Length),
                        chunkOffsets.SelectMany(BE32).ToArray())))));

        /// <summary>The camera's TAGS box: start time, record kind, firmware, size and a JPEG thumbnail.</summary>
        public static byte[] Tags(int startTime, int recKind, byte[] thumbnail)
        {
            // The firmware field is 12 bytes: "FW1.00" followed by zeros.
            var fw = new byte[12];
            Encoding.ASCII.GetBytes("FW1.00").CopyTo(fw, 0);
            // Fields in order: start time, record kind, firmware, 120 zero bytes, width 2880 and
            // height 1440 as 16-bit values, then the thumbnail's length and its bytes.
            return Box("TAGS", BE32(startTime), BE32(recKind), fw, new byte[120],
                BE16(2880), BE16(1440), BE32(thumbnail.Length), thumbnail);
        }

        public static byte[] Jpeg(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                // A default bitmap encoded by System.Drawing; JpegWithExif only relies on its
                // leading two-byte marker, after which it splices the APP1 segment.
                bitmap.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>An EXIF entry: tag, type (2 ASCII, 5 RATIONAL, 7 UNDEFINED) and raw value.</summary>
        public class Exif
        {
            public ushort Tag; public ushort Type; public byte[] Value;
            /// <summary>
            /// The terminating zero counts in the value, so "S" is 2 bytes and fits inline, while a
            /// 20-byte date string goes out of line.
            /// </summary>
            public static Exif Ascii(ushort tag, string s) => new Exif { Tag = tag, Type = 2, Value = Encoding.ASCII.GetBytes(s + "\0") };
            public static Exif Rational(ushort tag, params double[] values) => new Exif
            {
                Tag = tag, Type = 5,
                Value = values.SelectMany(v => BitConverter.GetBytes((uint)Math.Round(v * 1000)).Concat(BitConverter.GetBytes(1000u))).ToArray()
            };
            public static Exif Undefined(ushort tag, byte[] value) => new Exif { Tag = tag, Type = 7, Value = value };
        }

        /// <summary>The MakerNote that the camera writes: RecType as Int32 at byte 22.</summary>
        public static byte[] MakerNote(int recType)
        {
            var note = new byte[32];
            // Written in the machine's byte order at offset 22 of a 32-byte zero buffer; at 32
            // bytes the note is too long for an IFD entry and is stored out of line.
            BitConverter.GetBytes(recType).CopyTo(note, 22);
            return note;
        }

        /// <summary>A JPEG whose APP1 holds IFD0, an Exif IFD and a GPS IFD with the given entries.</summary>
        public static byte[] JpegWithExif(IEnumerable<Exif> ifd0, IEnumerable<Exif> exif, IEnumerable<Exif> gps)
        {
            // A little-endian TIFF header: "II", 42, and IFD0 at offset 8; all offsets below count
            // from the start of this header.
            var tiff = new List<byte>(Encoding.ASCII.GetBytes("II").Concat(new byte[] { 0x2A, 0, 8, 0, 0, 0 }));
            // IFD0 points at the Exif and GPS IFDs, which follow it
            var ifd0List = ifd0.ToList();
            // Two extra entries are counted for the Exif and GPS pointers added below; their
            // 4-byte values are inline, adding 12 bytes each. With Panorama's title and date this
            // is 2 + 4 * 12 + 4 + 29 = 83, so the Exif IFD starts at 91.
            int ifd0Size = IfdSize(ifd0List.Count + 2, ifd0List);
            int exifOffset = 8 + ifd0Size;
            var exifList = exif.ToList();
            // The Exif IFD holding Panorama's 32-byte MakerNote is 2 + 12 + 4 + 32 = 50 bytes,
            // which puts the GPS IFD at 141.
            int gpsOffset = exifOffset + IfdSize(exifList.Count, exifList);
            // Type 4 is LONG, so Ifd gives each pointer a count of 1.
            ifd0List.Add(new Exif { Tag = 0x8769, Type = 4, Value = BitConverter.GetBytes(exifOffset) });
            ifd0List.Add(new Exif { Tag = 0x8825, Type = 4, Value = BitConverter.GetBytes(gpsOffset) });
            tiff.AddRange(Ifd(8, ifd0List));
            tiff.AddRange(Ifd(exifOffset, exifList));
            tiff.AddRange(Ifd(gpsOffset, gps.ToList()));

            var app1 = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff).ToArray();
            var jpeg = Jpeg(64, 32);
            // APP1 marker, then a big-endian length that counts its own 2 bytes but not the
            // marker.
            var segment = new byte[] { 0xFF, 0xE1 }.Concat(BE16((short)(app1.Length + 2))).Concat(app1);
            // Inserted right after the SOI marker, before every segment the encoder wrote.
            return jpeg.Take(2).Concat(segment).Concat(jpeg.Skip(2)).ToArray();
        }

        /// <summary>
        /// Bytes an IFD takes: entry count, 12 per entry, next-IFD offset, plus values longer than
        /// 4 bytes. The count is passed separately from the entries so that entries not yet added
        /// can be included.
        /// </summary>
        static int IfdSize(int count, List<Exif> entries)
            => 2 + count * 12 + 4 + entries.Where(e => e.Value.Length > 4).Sum(e => e.Value.Length);

        static byte[] Ifd(int offset, List<Exif> entries)
        {
            // Entries go out sorted by tag, as TIFF readers expect.
            entries = entries.OrderBy(e => e.Tag).ToList();
            var head = new List<byte>(BitConverter.GetBytes((ushort)entries.Count));
            var data = new List<byte>();
            // Out-of-line values start right after this IFD's entries and its next-IFD field.
            int dataOffset = offset + 2 + entries.Count * 12 + 4;
            foreach (var e in entries)
            {
                // Bytes per counted unit: 8 for RATIONAL, 4 for LONG, otherwise 1, as for ASCII
                // and UNDEFINED.
                int unit = e.Type == 5 ? 8 : e.Type == 4 ? 4 : 1;
                head.AddRange(BitConverter.GetBytes(e.Tag));
                head.AddRange(BitConverter.GetBytes(e.Type));
                head.AddRange(BitConverter.GetBytes(e.Value.Length / unit));
                // Values over 4 bytes get an offset into the data area; values of up to 4 bytes
                // are zero-padded into the entry itself.
                if (e.Value.Length > 4)
                {
                    head.AddRange(BitConverter.GetBytes(dataOffset + data.Count));
                    data.AddRange(e.Value);
                }
                else
                {
                    head.AddRange(e.Value.Concat(new byte[4 - e.Value.Length]));
                }
            }
            // A next-IFD offset of zero ends each IFD.
            head.AddRange(new byte[4]);
            return head.Concat(data).ToArray();
        }

        /// <summary>A camera movie: ftyp, moov with mvhd, a sound and a video trak and the given udta, mdat.</summary>
        public static byte[] Movie(byte[] udta)
            => Box("ftyp", System.Text.Encoding.ASCII.GetBytes("qt  "), new byte[4])
                .Concat(Box("moov", Mvhd(1000, 61500), Trak("soun"), Trak("vide"), udta))
                .Concat(Box("mdat", new byte[16])).ToArray();

        /// <summary>A panorama JPEG with the camera's MakerNote, a title, a date and a GPS IFD.</summary>
        public static byte[] Panorama(int recType, bool gpsDate)
        {
            // GPS entries under standard EXIF tags: latitude ref S and 35° 30' 36", longitude ref
            // W and 139° 45' 0", timestamp 12:34:56 and, under 0x000D, speed 42.5.
            var gps = new List<Exif>
            {
                Exif.Ascii(0x0001, "S"), Exif.Rational(0x0002, 35, 30, 36),
                Exif.Ascii(0x0003, "W"), Exif.Rational(0x0004, 139, 45, 0),
                Exif.Rational(0x0007, 12, 34, 56), Exif.Rational(0x000D, 42.5),
            };
            // Without this entry the GPS IFD holds no date stamp, and IFD0's DateTime is the only
            // date in the file.
            if (gpsDate)
                gps.Add(Exif.Ascii(0x001D, "2020:03:05"));
            // IFD0 holds the description "Sea view" and DateTime; the Exif IFD holds only the
            // MakerNote, under 0x927C.
            return JpegWithExif(
                new[] { Exif.Ascii(0x010E, "Sea view"), Exif.Ascii(0x0132, "2019:01:02 03:04:05") },
                new[] { Exif.Undefined(0x927C, MakerNote(recType)) },
                gps);
        }

        public static string NewFolder()
        {
            // A GUID in "N" form, 32 hex digits, keeps folders from separate calls apart; nothing
            // here deletes them.
            var path = Path.Combine(Path.GetTempPath(), "gartavia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
