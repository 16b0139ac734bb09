/*
 * Writes a copy of an MP4 file with spherical-video metadata added: a uuid box holding an RDF/XML
 * description (equirectangular projection, optional stereo mode) appended to the end of the video
 * trak. Injection finds the mdat and moov boxes and the video and sound traks by walking box
 * headers, then rebuilds the moov in memory around the larger video trak. When moov comes before
 * mdat, it also shifts every stco chunk offset by the tag size, because the media bytes move back
 * by that amount. The output is built by appending the bytes before the moov, the new moov, and
 * the bytes after the old moov. filePath must be set before Injection; the source is only read.
 */
using MpegSpherical;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GartaVia.Utils
{
    internal class MovieTagInjection
    {
        /// <summary>
        /// Sixteen-byte identifier written right after the uuid type in the spherical box.
        /// </summary>
        private static byte[] SPHERICAL_UUID_ID = new byte[]
        {
        0xff, 0xcc, 0x82, 0x63, 0xf8, 0x55, 0x4a, 0x93,
        0x88, 0x14, 0x58, 0x7a, 0x02, 0x52, 0x1f, 0xdd
        };
        private const string RDF_PREFIX = " xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" ";
        /// <summary>
        /// ParseSpherical joins the header, the contents, an optional stereo element and the
        /// footer, in that order.
        /// </summary>
        private const string SPHERICAL_XML_HEADER = "<?xml version=\"1.0\"?>\n" +
                                                        "<rdf:SphericalVideo\n" +
                                                        "xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"\n" +
                                                        "xmlns:GSpherical=\"http://ns.google.com/videos/1.0/spherical/\">";

        private const string SPHERICAL_XML_CONTENTS = "<GSpherical:Spherical>true</GSpherical:Spherical>" +
                                                        "<GSpherical:Stitched>true</GSpherical:Stitched>" +
                                                        "<GSpherical:StitchingSoftware>Spherical Metadata Tool</GSpherical:StitchingSoftware>" +
                                                        "<GSpherical:ProjectionType>equirectangular</GSpherical:ProjectionType>";

        private const string SPHERICAL_XML_CONTENTS_TOP_BOTTOM = "<GSpherical:StereoMode>top-bottom</GSpherical:StereoMode>";

        private const string SPHERICAL_XML_CONTENTS_LEFT_RIGHT = "<GSpherical:StereoMode>left-right</GSpherical:StereoMode>";

        private const string SPHERICAL_XML_FOOTER = "</rdf:SphericalVideo>";

        /// <summary>
        /// Opened read-only by FileOpen and used by Read. Copy opens its own streams on filePath.
        /// </summary>
        protected FileStream fileStream;
        public string filePath;
        /// <summary>
        /// Length of the source file, used as the limit for box scans and box size checks.
        /// </summary>
        private long fileSize;

        public enum StereoMode
        {
            Mono,
            TopBottom,
            LeftRight
        }

        /// <summary>
        /// Returns false when the existing output cannot be deleted, the source cannot be opened,
        /// or a needed box is missing or out of bounds. The stream opened here is closed on each
        /// return path.
        /// </summary>
        public bool Injection(StereoMode stereoMode, string newFilePath)
        {
            try
            {
                // Copy and Write append, so any existing output must be removed first; otherwise
                // the new bytes would land after its old content.
                if (File.Exists(newFilePath))
                {
                    File.Delete(newFilePath);
                }
            }
            catch
            {
                // Failed to delete.
                return false;
            }


            // FileOpen's result is not used. A null fileStream is the failure signal checked next.
            FileOpen();
            if (fileStream == null)
            {
                return false;
            }
            // The tag is built before any box search. Its length is how much the moov and the
            // video trak grow, and how far chunk offsets may move.
            byte[] sphericalTag = ParseSpherical(stereoMode);

            // Both searches scan top-level boxes from offset 0. Their relative order decides below
            // whether chunk offsets must move.
            long mdatPos = GetBoxPosition("mdat", 0);
            if (mdatPos < 0)
            {
                fileStream.Close();
                return false;
            }
            long moovPos = GetBoxPosition("moov", 0);
            if (moovPos < 0)
            {
                fileStream.Close();
                return false;
            }
            MpegUtils.MpegBox moovBox = GetBoxData(moovPos);
            // Null data means the moov's declared size is below 8 or runs past the end of the
            // file.
            if (moovBox.data == null)
            {
                fileStream.Close();
                return false;
            }

            // Trak searches start at moovPos + 8, just past the moov header, and identify each
            // trak by the handler type in its mdia/hdlr.
            long movieTrakPosition = GetMovieTrakPos(moovPos + 8);
            if (movieTrakPosition < 0)
            {
                fileStream.Close();
                return false;
            }
            MpegUtils.MpegBox movieTrakData = GetBoxData(movieTrakPosition);
            if (!IsInsideBox(moovPos, moovBox, movieTrakPosition, movieTrakData))
            {
                fileStream.Close();
                return false;
            }
            // The sound trak is optional; -1 means none. soundTrakData then stays an empty box
            // with size 0, which keeps the size arithmetic below valid.
            long soundTrakPosition = GetSoundTrakPos(moovPos + 8);
            MpegUtils.MpegBox soundTrakData = new MpegUtils.MpegBox();
            if (soundTrakPosition > 0)
            {
                soundTrakData = GetBoxData(soundTrakPosition);
                if (!IsInsideBox(moovPos, moovBox, soundTrakPosition, soundTrakData))
                {
                    fileStream.Close();
                    return false;
                }
            }


            // maxTrakData holds the box of the later trak, so remainingPosition is that trak's
            // end. With no sound trak, both positions are the video trak.
            long minTrakPosition = 0;
            long maxTrakPosition = 0;
            MpegUtils.MpegBox maxTrakData;
            if (soundTrakPosition > 0)
            {
                if (movieTrakPosition > soundTrakPosition)
                {
                    minTrakPosition = soundTrakPosition;
                    maxTrakPosition = movieTrakPosition;
                    maxTrakData = movieTrakData;
                }
                else
                {
                    minTrakPosition = movieTrakPosition;
                    maxTrakPosition = soundTrakPosition;
                    maxTrakData = soundTrakData;
                }
            }
            else
            {
                minTrakPosition = movieTrakPosition;
                maxTrakPosition = movieTrakPosition;
                maxTrakData = movieTrakData;
            }

            long remainingPosition = maxTrakPosition + maxTrakData.size;

            // Worked example with no sound trak: moov at 1000 with size 500 and video trak at 1100
            // with size 200 give 500 - 200 - 0 - 100 = 200 bytes, read from 1300 up to the moov
            // end at 1500. The check rejects a negative tail or one that would run past the moov.
            long remainingLength = moovBox.size - movieTrakData.size - soundTrakData.size - (minTrakPosition - moovPos);
            if (remainingLength < 0 || remainingPosition + remainingLength > moovPos + moovBox.size)
            {
                fileStream.Close();
                return false;
            }
            byte[] remainingData = Read(remainingPosition, remainingLength);
            if (remainingData == null)
            {
                fileStream.Close();
                return false;
            }

            // Copy of the video trak with the tag appended and its size field rewritten. The
            // original trak bytes are left unchanged.
            byte[] movTrakData = AddBoxData(movieTrakData.data, sphericalTag);
            // Media bytes move only when moov comes before mdat, because the enlarged moov is
            // written ahead of them. With moov after mdat, the existing offsets stay valid.
            if (moovPos < mdatPos)
            {
                long stcoPos = GetStcoPos(movieTrakPosition);
                if (stcoPos < 0)
                {
                    fileStream.Close();
                    return false;
                }
                MpegUtils.MpegBox stco = GetBoxData(stcoPos);
                // The stco must lie wholly inside its trak before its entries are rewritten. Any
                // failure here ends the injection.
                byte[] newStco = IsInsideBox(movieTrakPosition, movieTrakData, stcoPos, stco) ? UpdateStco(stco.data, sphericalTag.Length) : null;
                if (newStco == null)
                {
                    fileStream.Close();
                    return false;
                }
                // Patched into the enlarged trak copy at the same relative offset, since the tag
                // is added only at the trak's end.
                newStco.CopyTo(movTrakData, stcoPos - movieTrakPosition);

                if (soundTrakPosition > 0)
                {
                    long soundStcoPos = GetStcoPos(soundTrakPosition);
                    if (soundStcoPos < 0)
                    {
                        fileStream.Close();
                        return false;
                    }
                    MpegUtils.MpegBox soundStco = GetBoxData(soundStcoPos);
                    byte[] newSoundStco = IsInsideBox(soundTrakPosition, soundTrakData, soundStcoPos, soundStco) ? UpdateStco(soundStco.data, sphericalTag.Length) : null;
                    if (newSoundStco == null)
                    {
                        fileStream.Close();
                        return false;
                    }
                    // The sound trak is patched in its own buffer, which is copied into the new
                    // moov later.
                    newSoundStco.CopyTo(soundTrakData.data, soundStcoPos - soundTrakPosition);
                }

                // Any other trak (timecode, metadata, a second sound trak) stays in the base moov
                // or in the tail after the later trak, and its chunk offsets move as well.
                MpegUtils.MpegBox trak;
                // Walks sibling boxes from the start of the moov payload one trak at a time. The
                // loop stops when no trak is found or the position leaves the moov.
                for (long trakPos = GetBoxPosition("trak", moovPos + 8); trakPos > 0 && trakPos < moovPos + moovBox.size; trakPos = GetBoxPosition("trak", trakPos + trak.size))
                {
                    trak = GetBoxData(trakPos);
                    if (trakPos == movieTrakPosition || trakPos == soundTrakPosition)
                    {
                        continue;
                    }
                    long trakStcoPos = GetStcoPos(trakPos);
                    // A trak without an stco gets an empty box. That box fails IsInsideBox, so the
                    // whole injection fails.
                    MpegUtils.MpegBox trakStco = trakStcoPos < 0 ? new MpegUtils.MpegBox() : GetBoxData(trakStcoPos);
                    byte[] newTrakStco = IsInsideBox(trakPos, trak, trakStcoPos, trakStco) ? UpdateStco(trakStco.data, sphericalTag.Length) : null;
                    if (newTrakStco == null)
                    {
                        fileStream.Close();
                        return false;
                    }
                    // A trak ahead of remainingPosition is part of the moov bytes laid down first,
                    // so it is patched in moovBox.data at its moov-relative offset. A trak after
                    // it is in the tail, patched relative to remainingPosition.
                    if (trakPos < remainingPosition)
                    {
                        newTrakStco.CopyTo(moovBox.data, trakStcoPos - moovPos);
                    }
                    else
                    {
                        newTrakStco.CopyTo(remainingData, trakStcoPos - remainingPosition);
                    }
                }
            }




            // When the video trak comes first, the sound trak starts later in the new moov by the
            // tag length. The comparison is false when there is no sound trak (-1).
            if (movieTrakPosition < soundTrakPosition)
            {
                soundTrakPosition = soundTrakPosition + sphericalTag.Length;
            }

            // Example: a 500-byte moov and a 300-byte tag give an 800-byte moovTag.
            int moovLength = moovBox.size + sphericalTag.Length;
            byte[] moovTag = new byte[moovLength];

            // On a little-endian machine, reversing BitConverter's bytes gives the big-endian
            // order that MP4 box sizes use. The same pattern appears throughout this class.
            byte[] moovLengthData = BitConverter.GetBytes(moovLength).Reverse().ToArray();

            // The order matters. The old moov goes in first, then the enlarged video trak, then
            // the sound trak at its possibly shifted offset, then the tail shifted by the tag
            // length, each overwriting what lies beneath. The new size goes in last, over the old
            // one.
            moovBox.data.CopyTo(moovTag, 0);    // header + payload
            movTrakData.CopyTo(moovTag, movieTrakPosition - moovPos);    // header + payload
            if (soundTrakPosition > 0)
            {
                soundTrakData.data.CopyTo(moovTag, soundTrakPosition - moovPos);    // header + payload
            }
            remainingData.CopyTo(moovTag, remainingPosition + sphericalTag.Length - moovPos);   // payload
            moovLengthData.CopyTo(moovTag, 0);

            try
            {
                // Each step appends to newFilePath, so the three calls must run in this order.
                Copy(filePath, newFilePath, 0, moovPos);                                // ftyp~~mdat
                Write(newFilePath, moovTag);                                            // moov
                Copy(filePath, newFilePath, moovPos + moovBox.size, fileSize + sphericalTag.Length);    // mdat~
            }
            finally
            {
                // The read stream is closed whether or not the copy and write succeed. Exceptions
                // from them still reach the caller.
                fileStream.Close();
            }

            return true;
        }



        /// <summary>
        /// Builds a complete uuid box: a 4-byte big-endian size, the ASCII type uuid, the 16-byte
        /// identifier, then the XML as ASCII. Mono adds no stereo element.
        /// </summary>
        private byte[] ParseSpherical(StereoMode mode)
        {
            string sphericalXML = SPHERICAL_XML_HEADER +    // rdf
                                    SPHERICAL_XML_CONTENTS; // xml specification

            if (mode == StereoMode.LeftRight)
            {
                sphericalXML = sphericalXML + SPHERICAL_XML_CONTENTS_LEFT_RIGHT;
            }
            if (mode == StereoMode.TopBottom)
            {
                sphericalXML = sphericalXML + SPHERICAL_XML_CONTENTS_TOP_BOTTOM;
            }

            sphericalXML = sphericalXML + SPHERICAL_XML_FOOTER;    // rdf

            // The XML is ASCII, so its character count equals its byte count. The size is
            // therefore 4 size bytes, 4 type bytes, 16 identifier bytes and the XML length.
            int length = sphericalXML.Length + SPHERICAL_UUID_ID.Length + 4 + 4;
            byte[] sizeData = BitConverter.GetBytes(length).Reverse().ToArray();
            byte[] fourCCData = Encoding.ASCII.GetBytes("uuid");
            byte[] uuidData = SPHERICAL_UUID_ID;
            byte[] sphericalData = Encoding.ASCII.GetBytes(sphericalXML);

            byte[] newBoxData = new byte[length];
            sizeData.CopyTo(newBoxData, 0);
            fourCCData.CopyTo(newBoxData, sizeData.Length);
            uuidData.CopyTo(newBoxData, sizeData.Length + fourCCData.Length);
            sphericalData.CopyTo(newBoxData, sizeData.Length + fourCCData.Length + uuidData.Length);

            return newBoxData;
        }


        /// <summary>
        /// Scans boxes that follow one another from origin, stepping by each declared size, and
        /// returns the first whose type equals tag, or -1. It does not descend into children and is
        /// bounded by the file size, not by a parent box, so callers start at a parent's payload
        /// and check containment themselves.
        /// </summary>
        private long GetBoxPosition(string tag, long origin)
        {
            long boxPosition = origin;
            while (boxPosition < fileSize)
            {
                byte[] sizeData = Read(boxPosition, 4);
                byte[] fourCCData = Read(boxPosition + 4, 4);
                uint size = BitConverter.ToUInt32(sizeData.Reverse().ToArray(), 0);
                string fourCC = Encoding.ASCII.GetString(fourCCData);

                if (fourCC.Equals(tag))
                {
                    return boxPosition;
                }

                // A size of 1 means a 64-bit size follows the type field; this scan reads it only
                // for mdat. The value must cover at least the 16-byte header and stay within the
                // file.
                if (fourCC.Equals("mdat") && size == 1)
                {
                    byte[] largeSizeData = Read(boxPosition + 4 + 4, 8);
                    UInt64 largeSize = BitConverter.ToUInt64(largeSizeData.Reverse().ToArray(), 0);
                    if (largeSize < 16 || largeSize > (UInt64)(fileSize - boxPosition))
                    {
                        return -1;
                    }
                    boxPosition += (long)largeSize;
                }
                else
                {
                    // A size below 8 cannot hold a header. Stopping here also keeps a zero size
                    // from looping forever.
                    if (size < 8)
                    {
                        return -1;
                    }
                    boxPosition += size;
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills in size and type. data holds the whole box, header included, only when the size is
        /// at least 8 and fits in the rest of the file; otherwise it is null.
        /// </summary>
        private MpegUtils.MpegBox GetBoxData(long position)
        {
            MpegUtils.MpegBox box = new MpegUtils.MpegBox();
            byte[] sizeData = Read(position, 4);
            byte[] fourCCData = Read(position + 4, 4);
            int size = BitConverter.ToInt32(sizeData.Reverse().ToArray(), 0);
            string fourCC = Encoding.ASCII.GetString(fourCCData);

            byte[] data = null;
            if (size >= 8 && size <= fileSize - position)
            {
                data = Read(position, size);
            }

            box.size = size;
            box.type = fourCC;
            box.data = data;

            return box;
        }

        /// <summary>
        /// True only when both boxes were read and the inner box lies fully within the outer one.
        /// Callers use it to reject corrupt sizes before indexing into buffers.
        /// </summary>
        private bool IsInsideBox(long outerPosition, MpegUtils.MpegBox outer, long innerPosition, MpegUtils.MpegBox inner)
        {
            return outer.data != null && inner.data != null &&
                innerPosition >= outerPosition &&
                innerPosition + inner.size <= outerPosition + outer.size;
        }

        /// <summary>
        /// Example: a 200-byte trak and a 300-byte tag give a 500-byte array whose first four bytes
        /// become the big-endian value 500.
        /// </summary>
        private byte[] AddBoxData(byte[] source, byte[] boxData)
        {
            byte[] newData = new byte[source.Length + boxData.Length];
            source.CopyTo(newData, 0);
            boxData.CopyTo(newData, source.Length);
            BitConverter.GetBytes(newData.Length).Reverse().ToArray().CopyTo(newData, 0);
            return newData;
        }

        /// <summary>
        /// Visits traks one by one from origin and returns the first whose handler type is vide.
        /// The handler type sits 16 bytes into the hdlr box, after the 8-byte header, version/flags
        /// and the pre-defined field. A missing mdia or hdlr ends the search with -1.
        /// </summary>
        private long GetMovieTrakPos(long origin)
        {
            long boxPosition = origin;
            while (boxPosition < fileSize)
            {
                long trakPosition = GetBoxPosition("trak", boxPosition);
                if (trakPosition < 0)
                {
                    break;
                }
                long mdiaPosition = GetBoxPosition("mdia", trakPosition + 8);
                if (mdiaPosition < 0)
                {
                    break;
                }
                long hdlrPosition = GetBoxPosition("hdlr", mdiaPosition + 8);
                if (hdlrPosition < 0)
                {
                    break;
                }

                byte[] handler = Read(hdlrPosition + 8 + 8, 4);

                if (Encoding.ASCII.GetString(handler).Equals("vide"))
                {
                    return trakPosition;
                }

                // container.data[0] ~ container.data[3] : datasize : offset to next atom 
                // https://developer.apple.com/library/archive/documentation/QuickTime/QTFF/QTStructure/QTStructure.html#//apple_ref/doc/uid/TP40000939-CH204-CJBHEDIA
                int trakSize = BitConverter.ToInt32(Read(trakPosition, 4).Reverse().ToArray(), 0);
                if (trakSize < 8)
                {
                    break;
                }
                boxPosition = trakPosition + trakSize;
            }
            return -1;
        }
        /// <summary>
        /// Same walk as GetMovieTrakPos, but matches the handler type soun.
        /// </summary>
        private long GetSoundTrakPos(long origin)
        {
            long boxPosition = origin;
            while (boxPosition < fileSize)
            {
                long trakPosition = GetBoxPosition("trak", boxPosition);
                if (trakPosition < 0)
                {
                    break;
                }
                long mdiaPosition = GetBoxPosition("mdia", trakPosition + 8);
                if (mdiaPosition < 0)
                {
                    break;
                }
                long hdlrPosition = GetBoxPosition("hdlr", mdiaPosition + 8);
                if (hdlrPosition < 0)
                {
                    break;
                }

                byte[] handler = Read(hdlrPosition + 8 + 8, 4);

                if (Encoding.ASCII.GetString(handler).Equals("soun"))
                {
                    return trakPosition;
                }

                // container.data[0] ~ container.data[3] : datasize : offset to next atom 
                // https://developer.apple.com/library/archive/documentation/QuickTime/QTFF/QTStructure/QTStructure.html#//apple_ref/doc/uid/TP40000939-CH204-CJBHEDIA
                int trakSize = BitConverter.ToInt32(Read(trakPosition, 4).Reverse().ToArray(), 0);
                if (trakSize < 8)
                {
                    break;
                }
                boxPosition = trakPosition + trakSize;
            }
            return -1;
        }


        /// <summary>
        /// Follows mdia, minf, stbl and stco, searching each from just past its parent's 8-byte
        /// header. Returns -1 if any level is missing.
        /// </summary>
        public long GetStcoPos(long trakPos)
        {
            long mdiaPos = GetBoxPosition("mdia", trakPos + 8);
            if (mdiaPos < 0)
            {
                return -1;
            }
            long minfPos = GetBoxPosition("minf", mdiaPos + 8);
            if (minfPos < 0)
            {
                return -1;
            }
            long stblPos = GetBoxPosition("stbl", minfPos + 8);
            if (stblPos < 0)
            {
                return -1;
            }
            long stcoPos = GetBoxPosition("stco", stblPos + 8);
            if (stcoPos < 0)
            {
                return -1;
            }
            return stcoPos;
        }

        /// <summary>
        /// Returns a copy of the stco box with every 32-bit chunk offset increased by offset, or
        /// null if the box is shorter than 16 bytes or its entry count does not fit. Example: an
        /// entry of 4096 with a 300-byte tag becomes 4396.
        /// </summary>
        public byte[] UpdateStco(byte[] stco, int offset)
        {
            if (stco == null || stco.Length < 8 + 8)
            {
                return null;
            }
            byte[] newStco = new byte[stco.Length];
            stco.CopyTo(newStco, 0);
            byte[] entryCountData = new byte[8];
            Buffer.BlockCopy(stco, 8, entryCountData, 0, 8);

            // Reversing the 8 bytes at 8..15 and reading the first four gives bytes 12..15 as
            // big-endian: the entry count that follows version/flags.
            int entryCount = BitConverter.ToInt32(entryCountData.Reverse().ToArray(), 0);
            // Entries are 4 bytes each after the 16-byte header, so a 56-byte box can hold at most
            // 10.
            if (entryCount < 0 || entryCount > (stco.Length - 8 - 8) / 4)
            {
                return null;
            }

            int counter = 8 + 8;
            for (long i = 0; i < entryCount; i++)
            {
                byte[] chunkOffset = new byte[4];

                Buffer.BlockCopy(stco, counter, chunkOffset, 0, 4);


                int position = BitConverter.ToInt32(chunkOffset.Reverse().ToArray(), 0);
                position += offset;


                byte[] updatedPosition = BitConverter.GetBytes(position).Reverse().ToArray();
                Buffer.BlockCopy(updatedPosition, 0, newStco, counter, 4);

                counter = counter + 4;
            }
            return newStco;
        }

        /// <summary>
        /// Opens filePath read-only and records its length. On failure, fileStream becomes null.
        /// </summary>
        private bool FileOpen()
        {
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                fileSize = fileStream.Length;
            }
            catch
            {
                fileStream = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads in 1 KB pieces until length bytes are read or the stream ends; bytes past the end
        /// stay zero in the returned buffer. Returns null if seeking or reading throws.
        /// </summary>
        private byte[] Read(long offset, long length)
        {
            try
            {
                fileStream.Seek(offset, SeekOrigin.Begin);
                byte[] buffer = new byte[length];
                int nextReadSize = 0;
                long remainSize = length;
                int bufferOffset = 0;
                while (remainSize > 0)
                {
                    nextReadSize = fileStream.Read(buffer, bufferOffset, (int)Math.Min(1024L, remainSize));
                    if (nextReadSize == 0)
                    {
                        break;
                    }
                    bufferOffset += nextReadSize;
                    remainSize -= nextReadSize;
                }
                return buffer;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Appends up to length bytes of srcPath, starting at offset, to destPath in 2 KB pieces.
        /// It stops early at the end of the source.
        /// </summary>
        private void Copy(string srcPath, string destPath, long offset, long length)
        {
            using (var sourceStream = new FileStream(srcPath, FileMode.Open, FileAccess.Read))
            using (var destStream = new FileStream(destPath, FileMode.Append, FileAccess.Write))
            {
                sourceStream.Seek(offset, SeekOrigin.Begin);

                byte[] buffer = new byte[2048];
                int nextWriteSize = 0;
                long remainSize = length;
                while (remainSize > 0)
                {
                    nextWriteSize = sourceStream.Read(buffer, 0, (int)Math.Min(2048L, remainSize));
                    if (nextWriteSize == 0)
                    {
                        // EOF
                        break;
                    }
                    destStream.Write(buffer, 0, nextWriteSize);
                    remainSize -= nextWriteSize;
                }
            }
        }
        /// <summary>
        /// Appends data to destPath, creating the file if it does not exist.
        /// </summary>
        private void Write(string destPath, byte[] data)
        {
            using (FileStream destStream = new FileStream(destPath, FileMode.Append, FileAccess.Write))
            {
                destStream.Write(data, 0, data.Length);
            }
        }
    }
}
