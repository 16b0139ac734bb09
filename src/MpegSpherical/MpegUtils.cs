/*
 * Reads metadata from an MP4-style file by walking its box tree directly, where each box starts
 * with a 4-byte big-endian size and a 4-byte type. Each public query opens the file into the
 * shared fileStream and fileSize, locates boxes with getBoxPosition, reads fields with read, and
 * closes the stream. Because of that shared state, queries must not run concurrently on one
 * instance. getTags and parseTags extract a custom TAGS box under moov/udta into a TAGSData value.
 * getDuration and GetFrameSize read mvhd and the video track's tkhd, giving 0 when a box is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

namespace MpegSpherical {
    class MpegUtils {

        public string filePath;

        private FileStream fileStream;
        private long fileSize;

        public MpegUtils(string Path) {
            // Only stores the path; every query opens the file afresh.
            this.filePath = Path;    
        }

        public MpegBox getTags() {
            // Finds moov from the file start, then udta inside it and TAGS inside that; each
            // search starts 8 bytes past the parent to skip its header. A missing box or
            // unopenable file gives a default MpegBox with null data, which parseTags treats as no
            // tags.
            fileOpen();

            if (fileStream == null)
            {
                return new MpegBox();
            }

            long moovPos = getBoxPosition("moov", 0);
            if (moovPos < 0)
            {
                fileStream.Close();
                return new MpegBox();
            }

            long udtaPos = getBoxPosition("udta", moovPos + 8);
            if (udtaPos < 0)
            {
                fileStream.Close();
                return new MpegBox();
            }

            long tagsPos = getBoxPosition("TAGS", udtaPos + 8);
            if (tagsPos < 0)
            {
                fileStream.Close();
                return new MpegBox();
            }

            MpegBox mpBox = getBoxData(tagsPos);

            fileStream.Close();

            return mpBox;
        }

        public TAGSData parseTags()
        {
            TAGSData pv;
            // Sentinel defaults (recKind -1, string and thumbnail null, numbers 0) survive when
            // there is no path or no TAGS box.
            pv.recKind = -1;
            pv.fwVersion = null;
            pv.startTime = 0;
            pv.hResolution = 0;
            pv.thumbnailSize = 0;
            pv.thumbnail = null;
            pv.vResolution = 0;

            if(filePath == null)
            {
                return pv;
            }

            MpegBox mpBox = getTags();

            byte[] tags = mpBox.data;

            if(tags == null)
            {
                return pv;
            }

            // Offsets count from the start of the TAGS box including its 8-byte header, since
            // getBoxData copies the whole box. Numbers are stored big-endian and reversed before
            // BitConverter, which reads in machine order, little-endian on common Windows hosts.
            try
            {               
                //時刻情報
                pv.startTime = BitConverter.ToInt32(getBytes(tags, 8, 4).Reverse().ToArray(), 0);

                //記録種類
                pv.recKind = BitConverter.ToInt32(getBytes(tags, 12, 4).Reverse().ToArray(), 0);

                //ソフトバージョン
                byte[] fwVersionBytes = getBytes(tags, 16, 12);
                string fwVersion = Encoding.ASCII.GetString(fwVersionBytes);
                // The 12-byte version field is zero-padded, so trailing NULs are dropped.
                pv.fwVersion  = fwVersion.TrimEnd('\0');

                //画像Width
                pv.hResolution = BitConverter.ToInt16(getBytes(tags, 148, 2).Reverse().ToArray(), 0);

                //画像Height
                pv.vResolution = BitConverter.ToInt16(getBytes(tags, 150, 2).Reverse().ToArray(), 0);

                //サムネイル情報サイズ
                int thumbnailSize = BitConverter.ToInt32(getBytes(tags, 152, 4).Reverse().ToArray(), 0);
                // thumbnailSize bytes from offset 156 are decoded as an image; a size of 0 gives
                // an empty array and a null thumbnail.
                byte[] thumbnailBytes = getBytes(tags, 156, thumbnailSize);
                Bitmap thumbnail = ConvertBytesToImage(thumbnailBytes);
                
                pv.thumbnailSize = thumbnailSize;
                pv.thumbnail = thumbnail;
                
                
            }
            catch
            {                
            }

            // Fields are assigned in order and the empty catch keeps those already set. For a
            // 100-byte box, startTime, recKind and fwVersion are filled, then the copy at offset
            // 148 throws and the resolution and thumbnail fields keep their defaults.
            return pv;
        }

        /// <summary>
        /// 動画の尺を取得
        /// 失敗時に0を返す
        /// </summary>
        public long getDuration()
        {
            fileOpen();

            if (fileStream == null)
            {
                return 0;
            }

            long moovPos = getBoxPosition("moov", 0);
            if (moovPos < 0)
            {
                fileStream.Close();
                return 0;
            }

            long mvhdPos = getBoxPosition("mvhd", moovPos + 8);
            if (mvhdPos < 0)
            {
                fileStream.Close();
                return 0;
            }

            // Uses the version 0 mvhd layout: timescale 20 bytes and duration 24 bytes past the
            // box start, both 32-bit big-endian.
            int timescale = BitConverter.ToInt32(read(mvhdPos + 20, 4).Reverse().ToArray(), 0);

            if(timescale == 0)
            {
                fileStream.Close();
                return 0;
            }

            int duration = BitConverter.ToInt32(read(mvhdPos + 24, 4).Reverse().ToArray(), 0);
            fileStream.Close();

            // Converts to milliseconds: duration 90000 at timescale 600 is 150 s, returned as
            // 150000. A zero timescale already returned 0 above, so no division by zero happens
            // here.
            return (long)(((double)duration / timescale) * 1000);
        }

        /// <summary>
        /// 映像のフレームサイズを取得
        /// 失敗時に0を返す
        /// </summary>
        public int GetFrameSize()
        {
            if(filePath == null)
            {
                return 0;
            }

            fileOpen();

            if (fileStream == null)
            {
                return 0;
            }

            long moovPos = getBoxPosition("moov", 0);
            if (moovPos < 0)
            {
                fileStream.Close();
                return 0;
            }
            // This only checks that mvhd exists; the track search restarts from moov's first
            // child.
            if (getBoxPosition("mvhd", moovPos + 8) < 0)
            {
                fileStream.Close();
                return 0;
            }

            long videoTrakPos = getMovieTrakPos(moovPos + 8);

            if (videoTrakPos < 0)
            {
                fileStream.Close();
                return 0;
            }

            long tkhdPos = getBoxPosition("tkhd", videoTrakPos + 8);
            if (tkhdPos < 0)
            {
                fileStream.Close();
                return 0;
            }

            // In a version 0 tkhd the width sits 84 bytes past the box start as 16.16 fixed point,
            // so the shift keeps whole pixels: 0x07800000 gives 1920. Only the width is returned.
            int mvWidth = BitConverter.ToInt32(read(tkhdPos + 4 + 80, 4).Reverse().ToArray(), 0) >> 16;
            int mvHeight = BitConverter.ToInt32(read(tkhdPos + 4 + 80 + 4, 4).Reverse().ToArray(), 0);

            fileStream.Close();

            return mvWidth;
        }

        //映像トラックの位置を取得
        private long getMovieTrakPos(long origin) {

            // For each trak it finds mdia, then hdlr, whose handler type 16 bytes past the hdlr
            // start names the track kind, and returns the first "vide" track. Otherwise the scan
            // resumes after that trak; a trak at 200 of size 500 moves origin to 700. A missing
            // mdia or hdlr, or a size of 0 or less, ends with -1.
            while (origin < fileSize)
            {
                long trakPos = getBoxPosition("trak", origin);
                if (trakPos < 0)
                {
                    break;
                }

                long mdiaPos = getBoxPosition("mdia", trakPos + 8);
                if (mdiaPos < 0)
                {
                    break;
                }

                long hdlrPos = getBoxPosition("hdlr", mdiaPos + 8);
                if (hdlrPos < 0)
                {
                    break;
                }

                byte[] trackTypeBytes = read(hdlrPos + 16, 4);
                string trackType = System.Text.Encoding.ASCII.GetString(trackTypeBytes);

                if (trackType == "vide")
                {
                    return trakPos;
                }

                //次のtrakへ
                int trakSize = BitConverter.ToInt32(read(trakPos, 4).Reverse().ToArray(), 0);
                if (trakSize <= 0)
                {
                    break;
                }
                origin = trakPos + trakSize;
            }

            return -1;
        }

        private byte[] getBytes(byte[] src, int location, int length)
        {
            byte[] dst = new byte[length];
            // Buffer.BlockCopy throws when the range runs past src; in parseTags that exception
            // lands in its catch.
            Buffer.BlockCopy(src, location, dst, 0, length);

            return dst;
        }

        private Bitmap ConvertBytesToImage(byte[] imageBytes)
        {
            if (imageBytes == null || imageBytes.Length == 0)
                return null;
            
            // A Bitmap built from a stream needs the stream to stay open, so the decoded image is
            // copied into a new Bitmap before both are disposed.
            using (MemoryStream ms = new MemoryStream(imageBytes))
            using (Bitmap decoded = new Bitmap(ms))
            {
                return new Bitmap(decoded);
            }  
        }


        /// <summary>
        /// Sets fileStream and fileSize for later reads. On failure fileStream is null, and callers
        /// test that rather than the return value.
        /// </summary>
        private bool fileOpen() {

            try {

                this.fileStream = new FileStream(this.filePath, FileMode.Open, FileAccess.Read);
                fileSize = fileStream.Length;

            } catch {
                this.fileStream = null;
                return false;
            }
            return true;
        }

        private long getBoxPosition(string tag, long origin) {

            long position = origin;

            // Steps over sibling boxes by adding each box's size until the type matches; from 0, a
            // 24-byte ftyp box moves the scan to 24, where a moov box is returned. The bound is
            // the file length, not the enclosing box's end, and the size is read as unsigned
            // 32-bit.
            while (position < fileSize)
            {
                //１ボックスあたりのサイズを取得
                byte[] boxHeader = read(position, 4);
                byte[] boxName = read(position + 4, 4);

                long boxSize = BitConverter.ToUInt32(boxHeader.Reverse().ToArray(), 0);
                
                if (Encoding.ASCII.GetString(boxName).Equals(tag)) {
                    return position;
                }

                // A size of 0 means the box runs to the end of the file, so no sibling follows.
                if (boxSize == 0)
                {
                    break;
                }

                position += boxSize;
            }

            return -1;
        }
        
        /// <summary>
        /// Reads the whole box, header included, using the size in its first 4 bytes, so data
        /// begins with the size and type.
        /// </summary>
        private MpegBox getBoxData(long position)
        {
            MpegBox mb;

            byte[] boxHeader = read(position, 4);
            byte[] boxName = read(position+4, 4);

            int boxSize = BitConverter.ToInt32(boxHeader.Reverse().ToArray(), 0);
            string boxType = Encoding.ASCII.GetString(boxName);

            byte[] boxData = read(position, boxSize);

            mb.size = boxSize;
            mb.type = boxType;
            mb.data = boxData;

            return mb;
        }

        /// <summary>
        /// Appends boxData to source and rewrites the first 4 bytes as the combined length in
        /// big-endian order; a 16-byte source plus 8 bytes gets size 24.
        /// </summary>
        private byte[] addBoxData(byte[] source, byte[] boxData)
        {
            byte[] returnsBytes;
            returnsBytes = new byte[source.Length + boxData.Length];

            source.CopyTo(returnsBytes, 0);
            boxData.CopyTo(returnsBytes, source.Length);

            //タグ埋め込み後のファイルサイズ
            BitConverter.GetBytes(returnsBytes.Length).Reverse().ToArray().CopyTo(returnsBytes, 0);

            return returnsBytes;
        }

        /// <summary>
        /// Reads in chunks of at most 1024 bytes because Read may return fewer than asked. If the
        /// file ends first the rest of the array stays zero, so a returned array always has length
        /// bytes; any exception returns null instead.
        /// </summary>
        private byte[] read(long offset, int length) {

            try
            {
                fileStream.Seek(offset, SeekOrigin.Begin);

                byte[] bytes = new byte[length];
                int bytesRead = 0;
                int size = length;
                int used = 0;

                while (size > 0)
                {
                    bytesRead = fileStream.Read(bytes, used, Math.Min(1024, size));
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    used += bytesRead;
                    size -= bytesRead;
                }

                return bytes;

            } catch
            {                  
                return null;
            }
        }

        /// <summary>
        /// One box as produced by getBoxData: size, four-character type and raw bytes including the
        /// header; a default instance has null data.
        /// </summary>
        public struct MpegBox {
            public int size;
            public string type;
            public byte[] data;
        }

        public struct TAGSData
        {
            public long startTime;                       //時刻情報
            public long recKind;                         //記録種類
            public string fwVersion;                     //ソフトバージョン
            public short hResolution;                     //画像Width
            /// <summary>
            /// Image height, read from offset 150 of the TAGS box.
            /// </summary>
            public short vResolution;
            public long thumbnailSize;                      //サムネイル情報サイズ
            public Bitmap thumbnail;                        //サムネイル情報バイナリ列
        }
    }
}
