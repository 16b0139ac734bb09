/*
 * Injects spherical video metadata into an MP4 file and defines the base for uploading a video to
 * a social network service. injection opens filePath through the shared fileStream, finds boxes
 * with getBoxPosition and getBoxData, appends a uuid box from parseSpherical to the video trak,
 * enlarges moov, shifts the stco chunk offsets of moov's traks when moov precedes mdat, and writes
 * the result to a new file. fileOpen sets fileSize, which bounds every scan, so it must run before
 * any box lookup. Subclasses implement oAuth, upload and revokeToken and report results through
 * the protected On* raisers; the completion and failure raisers close fileStream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using MpegSpherical;
using static MpegSpherical.MpegUtils;

namespace GartaVia.Models.MediaInfo
{
    // -------------------------------------------
    // SNSにアップロードするクラス
    // -------------------------------------------
    public abstract class SNSUpLoader
    {
        // 解像度の情報用
        // 20160517 追加
        public struct Resolution
        {
            public long hResolution;
            public long vResolution;
        }

        // アップロードファイルパス
        public string filePath;

        // アップロードのパラメータ
        // パラメータは多いので構造体にしてあります
        // -------------------------------------------
        public UploadPrams uploadParams;
        /// <summary>
        /// Visibility choice for an upload; YouTubeUpLoader maps Public and Unlisted to their own
        /// values and both Private and FriendOfFriend to private.
        /// </summary>
        public enum PrivacyState {
            Public,
            Unlisted,
            Private,
            FriendOfFriend,
        };

        /// <summary>
        /// Everything an upload subclass needs in one value; upload copies it into uploadParams and
        /// takes filePath from it.
        /// </summary>
        public struct UploadPrams
        {
            public string filePath;//Path
            public string title;//動画のタイトル
            public string description;//動画の補足説明
            public string[] tags;//検索用のキーワード
            public string categoryId;//VideoCategaryを取得して返す
            public PrivacyState privacyState;//公開設定
        };


        /// <summary>
        /// The 16-byte identifier written right after the uuid type in the injected box;
        /// parseSpherical copies it as is.
        /// </summary>
        private byte[] SPHERICAL_UUID_ID = { 0xFF, 0xCC, 0x82, 0x63, 0xF8, 0x55, 0x4A, 0x93, 0x88, 0x14, 0x58, 0x7A, 0x02, 0x52, 0x1F, 0xDD };

        private string RDF_PREFIX = " xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" ";

        /// <summary>
        /// Opening of the RDF/XML payload; parseSpherical joins header, contents, an optional
        /// stereo-mode element and the footer, in that order.
        /// </summary>
        private string SPHERICAL_XML_HEADER = "<?xml version=\"1.0\"?>\n" +
                "<rdf:SphericalVideo\n" +
                "xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"\n" +
                "xmlns:GSpherical=\"http://ns.google.com/videos/1.0/spherical/\">";
        private string SPHERICAL_XML_CONTENTS = "<GSpherical:Spherical>true</GSpherical:Spherical>" +
                "<GSpherical:Stitched>true</GSpherical:Stitched>" +
                "<GSpherical:StitchingSoftware>Spherical Metadata Tool</GSpherical:StitchingSoftware>" +
                "<GSpherical:ProjectionType>equirectangular</GSpherical:ProjectionType>";
        /// <summary>
        /// At most one of these two is appended, for TopBottom or LeftRight; Mono adds neither.
        /// </summary>
        private string SPHERICAL_XML_CONTENTS_TOP_BOTTOM = "<GSpherical:StereoMode>top-bottom</GSpherical:StereoMode>";
        private string SPHERICAL_XML_CONTENTS_LEFT_RIGHT = "<GSpherical:StereoMode>left-right</GSpherical:StereoMode>";

        private string SPHERICAL_XML_FOOTER = "</rdf:SphericalVideo>";


        public enum StereoMode
        {
            Mono,
            TopBottom,
            LeftRight
        }
        /// <summary>
        /// Read-only stream on filePath that every read in injection goes through; the upload
        /// subclass reassigns it, and OnUploadCompleted and OnUploadFailed close it.
        /// </summary>
        protected FileStream fileStream;
        /// <summary>
        /// Length of the source recorded by fileOpen; getBoxPosition, getBoxData and the trak
        /// searches use it as their end limit.
        /// </summary>
        private long fileSize;

        public SNSUpLoader()
        {

        }

        /// <summary>
        /// Writes a copy of filePath to newFilePath with spherical metadata added to the video
        /// trak. Every false return happens before anything is written and closes fileStream first;
        /// an exception from the copy or write steps still closes it and then propagates.
        /// </summary>
        public bool injection(StereoMode stereoMode, string newFilePath)
        {
            // 出力先のファイルに書き込み権限があるかどうか
            try
            {
                // copy and write open the output in Append mode, so a leftover file would end up
                // in front of the new data; a failed delete is treated as no write access.
                if (File.Exists(newFilePath))
                {
                    File.Delete(newFilePath);
                }
            }
            catch
            {
                return false;
            }

            // ファイルのオープン
            fileOpen();
            // A failed open leaves fileStream null, which is what this checks.
            if (fileStream == null) return false;

            // ステレオモード指定から挿入バイト列取得
            byte[] spherical = parseSpherical(stereoMode);

            // mdatのあるオフセットを調べる
            long posMdat = getBoxPosition("mdat", 0);
            // getBoxPosition scans from offset 0 at the outermost level, so mdat and moov must
            // both be top-level boxes.
            if (posMdat < 0)
            {
                fileStream.Close();
                return false;
            }

            // moovのあるオフセットを調べる
            long posMoov = getBoxPosition("moov", 0);
            if (posMoov < 0)
            {
                fileStream.Close();
                return false;
            }

            // moovのデータを調べる
            MpegBox moovBox = getBoxData(posMoov);
            if (moovBox.data == null)
            {
                fileStream.Close();
                return false;
            }

            // Starting 8 bytes into moov skips its own size and type header, so the search walks
            // moov's children.
            long posTrak = getMovieTrakPos(posMoov+8);

            if (posTrak<0)
            {
                fileStream.Close();
                return false;
            }

            // trakのデータを調べる
            MpegBox trakBox = getBoxData(posTrak);
            // The trak has to lie wholly inside moov, since it is later spliced into the moov copy
            // at posTrak - posMoov.
            if (trakBox.data == null || posTrak + trakBox.size > posMoov + moovBox.size)
            {
                fileStream.Close();
                return false;
            }



            // A file without a sound trak gets -1 here and carries on; only the video trak is
            // required.
            long posTrakSound = getSoundTrakPos(posMoov + 8);
            MpegBox trakBoxSound = new MpegBox();
            if (posTrakSound > 0)
            {
                trakBoxSound = getBoxData(posTrakSound);
                if (trakBoxSound.data == null || posTrakSound + trakBoxSound.size > posMoov + moovBox.size)
                {
                    fileStream.Close();
                    return false;
                }
            }


            // posTrakからまでのmoovデータは変更不要
            long firstPos, secondPos;
            MpegBox secondBox;
            // firstPos and secondPos put the two traks in file order whichever handler comes
            // first; with no sound trak both point at the video trak.
            if (posTrakSound > 0)
            {
                if (posTrak > posTrakSound)
                {
                    firstPos = posTrakSound;
                    secondPos = posTrak;
                    secondBox = trakBox;
                }
                else
                {
                    firstPos = posTrak;
                    secondPos = posTrakSound;
                    secondBox = trakBoxSound;
                }
            }
            else
            {
                firstPos = posTrak;
                secondPos = posTrak;
                secondBox = trakBox;
            }

            // End of the later trak in the source file, where the untouched moov tail starts.
            long endPos = secondPos + secondBox.size;
            // restSize is the moov bytes left after removing both traks and everything before the
            // earlier one. Example: moov at 1000 with size 5000, video trak at 1100 with size
            // 2000, sound trak at 3100 with size 1500: endPos = 4600, restSize = 5000 - 2000 -
            // 1500 - 100 = 1400, and 4600 + 1400 = 6000 is exactly moov's end.
            long restSize = moovBox.size - trakBox.size - trakBoxSound.size - (firstPos - posMoov);

            // A gap between the two traks is counted in restSize and pushes endPos + restSize past
            // moov's end, so such a layout returns false.
            if (restSize < 0 || endPos + restSize > posMoov + moovBox.size)
            {
                fileStream.Close();
                return false;
            }

            // moovRest is its own buffer so the chunk offsets of other traks found after endPos
            // can be patched in it before it is placed.
            byte[] moovRest = read(endPos, restSize);
            if (moovRest == null)
            {
                fileStream.Close();
                return false;
            }


            // moooにSpherical情報を追加する必要があるので書き換えていく
            byte[] newTrak = addBoxData(trakBox.data, spherical);
            // Only the video trak grows; the sound trak keeps its length and only gets new chunk
            // offsets below.
            byte[] newTrakSound = trakBoxSound.data;


            // Chunk Offsetを変更する必要がある
            if (posMoov < posMdat)
            {
                // With moov before mdat, the inserted box pushes mdat and every chunk in it L
                // bytes later (L = spherical.Length), so each stco entry must grow by L; when mdat
                // comes first its offsets stay valid.
                long posStco = getStcoPos(posTrak);
                MpegBox stcoData = getBoxData(posStco);
                if (stcoData.data == null || posStco + stcoData.size > posTrak + trakBox.size)
                {
                    fileStream.Close();
                    return false;
                }
                byte[] stco = updateStco(stcoData.data, spherical.Length);
                // newTrak keeps the original trak bytes at the same positions, only its size
                // header changed, so the patched stco lands at its offset from the trak start.
                stco.CopyTo(newTrak, posStco - posTrak);

                if (posTrakSound > 0)
                {
                    long posStcoSound = getStcoPos(posTrakSound);
                    MpegBox stcoDataSound = getBoxData(posStcoSound);
                    if (stcoDataSound.data == null || posStcoSound + stcoDataSound.size > posTrakSound + trakBoxSound.size)
                    {
                        fileStream.Close();
                        return false;
                    }
                    byte[] stcoSound = updateStco(stcoDataSound.data, spherical.Length);
                    stcoSound.CopyTo(newTrakSound, posStcoSound - posTrakSound);
                }

                // Any other trak (timecode, metadata, a second sound trak) stays in the moov copy
                // or in its tail, and its chunk offsets move as well.
                MpegBox trakBoxOther;
                // getBoxPosition hops sibling boxes from moov's first child, so each step finds
                // the next trak after the current one; the loop ends on -1 or once the position
                // passes moov's end.
                for (long posTrakOther = getBoxPosition("trak", posMoov + 8); posTrakOther > 0 && posTrakOther < posMoov + moovBox.size; posTrakOther = getBoxPosition("trak", posTrakOther + trakBoxOther.size))
                {
                    trakBoxOther = getBoxData(posTrakOther);
                    if (posTrakOther == posTrak || posTrakOther == posTrakSound)
                    {
                        continue;
                    }
                    long posStcoOther = getStcoPos(posTrakOther);
                    MpegBox stcoDataOther = getBoxData(posStcoOther);
                    if (trakBoxOther.data == null || stcoDataOther.data == null || posStcoOther + stcoDataOther.size > posTrakOther + trakBoxOther.size)
                    {
                        fileStream.Close();
                        return false;
                    }
                    byte[] stcoOther = updateStco(stcoDataOther.data, spherical.Length);
                    // A trak before endPos sits in the part of moov copied unchanged from
                    // moovBox.data, so it is patched there; one after endPos is patched in
                    // moovRest at its offset from endPos.
                    if (posTrakOther < endPos)
                    {
                        stcoOther.CopyTo(moovBox.data, posStcoOther - posMoov);
                    }
                    else
                    {
                        stcoOther.CopyTo(moovRest, posStcoOther - endPos);
                    }
                }
            }

            
            // Moovのサイズは使されるオフセットの位置にもよって変わるので注意
            if (posTrak < posTrakSound)
            {
                // When the video trak comes first, growing it by L moves the sound trak L bytes
                // later in the new moov.
                posTrakSound = posTrakSound + spherical.Length;
            }
            int newBoxSizeInt = moovBox.size + spherical.Length;
            byte[] newMoov = new byte[newBoxSizeInt];
            // Reversing BitConverter's bytes gives the big-endian size that boxes store, on a
            // little-endian host.
            byte[] newBoxSize = BitConverter.GetBytes(newBoxSizeInt).Reverse().ToArray();

            // Order matters: the whole old moov goes in first, the traks then overwrite their
            // spans, and the tail is laid L bytes past its old place. In the example above with L
            // = 500, the video trak fills 100..2600, the sound trak 2600..4100 and the tail
            // 4100..5500.
            moovBox.data.CopyTo(newMoov, 0);
            newTrak.CopyTo(newMoov, posTrak - posMoov);
            if (posTrakSound > 0)
            {
                newTrakSound.CopyTo(newMoov, posTrakSound - posMoov);
            }
            moovRest.CopyTo(newMoov, endPos + spherical.Length - posMoov);

            // moovのサイズだけ元に戻す
            newBoxSize.CopyTo(newMoov,0);

            
            try
            {
                // The output is the source's bytes before moov, then the new moov, then the bytes
                // after the old moov; each step appends to newFilePath.
                copy(filePath, newFilePath, 0, posMoov);
                write(newFilePath, newMoov);
                copy(filePath, newFilePath, posMoov + moovBox.size, fileSize + spherical.Length);
            }
            finally
            {
                // Closing in finally releases the source even when a copy or write throws.
                fileStream.Close();
            }

            
            return true;
        }

        /// <summary>
        /// Opens filePath read-only into the shared fileStream and records fileSize; on any failure
        /// it sets fileStream to null and returns false.
        /// </summary>
        private bool fileOpen()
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
        /// Builds the complete uuid box: a 4-byte big-endian size, the ASCII type uuid, the 16-byte
        /// SPHERICAL_UUID_ID, then the XML as ASCII. The size covers all of it as 8 + 16 +
        /// xml.Length, and xml.Length equals the byte count only because every character of the XML
        /// is ASCII.
        /// </summary>
        private byte[] parseSpherical(StereoMode mode)
        {
            // XMLを結合させる
            string xml = SPHERICAL_XML_HEADER+SPHERICAL_XML_CONTENTS;
            
            if (mode == StereoMode.LeftRight)
            {
                xml = xml + SPHERICAL_XML_CONTENTS_LEFT_RIGHT;
            }
            if (mode == StereoMode.TopBottom)
            {
                xml = xml + SPHERICAL_XML_CONTENTS_TOP_BOTTOM;
            }

            xml = xml + SPHERICAL_XML_FOOTER;

            // uuidとそのサイズを付ける
            int sizeAll = xml.Length + SPHERICAL_UUID_ID.Length + 8;

            byte[] size = BitConverter.GetBytes(sizeAll).Reverse().ToArray();
            byte[] type = Encoding.ASCII.GetBytes("uuid");
            byte[] uuid = SPHERICAL_UUID_ID;
            byte[] data = Encoding.ASCII.GetBytes(xml);

            byte[] insertByte = new byte[sizeAll];

            size.CopyTo(insertByte, 0);
            type.CopyTo(insertByte, size.Length);
            uuid.CopyTo(insertByte, size.Length + type.Length);
            data.CopyTo(insertByte, size.Length + type.Length + uuid.Length);

            return insertByte;
        }

        /// <summary>
        /// Returns the offset of the first trak at or after origin, among siblings, whose hdlr
        /// handler type is vide, or -1. It follows trak, then its mdia child, then hdlr inside
        /// mdia; the handler type sits 16 bytes into hdlr, after size, type, version/flags and a
        /// 4-byte pre-defined field. A trak whose chain can't be followed ends the whole search
        /// with -1 instead of moving to the next trak.
        /// </summary>
        private long getMovieTrakPos(long origin)
        {
            long nextPos = origin;
            // origin以降を探索する
            while (nextPos < fileSize)
            {
                // まずは最初のtrakを探して
                long p_trak = getBoxPosition("trak", nextPos);

                // trakが無い場合は抜ける
                if (p_trak<0)
                {
                    break;
                }

                // mdiaの中にあるかを確認する
                long p_mdia = getBoxPosition("mdia", p_trak + 8);
                if (p_mdia<0)
                {
                    break;
                }
                // p_mdia の中にhdrlnがあるはず
                long p_hdlr = getBoxPosition("hdlr", p_mdia + 8);
                if (p_hdlr<0)
                {
                    break;
                }

                // もしもvideoであるならば
                byte[] typeBytes = read(p_hdlr + 16, 4);
                if (typeBytes != null && Encoding.ASCII.GetString(typeBytes).Equals("vide"))
                {
                    // ヒットしたポジションを返せばいいと思う
                    return p_trak;
                }

                // もしもvideoでないのであれば、次のtrakを指定して再スタート
                byte[] trakSizeByte = read(p_trak, 4);
                int trakSize = BitConverter.ToInt32(trakSizeByte.Reverse().ToArray(), 0);
                // A size under 8 can't move past the header and would keep the loop in place, so
                // the search stops.
                if (trakSize < 8)
                {
                    break;
                }
                nextPos = p_trak + trakSize;

                continue;
            }
            return -1;
        }

        /// <summary>
        /// Same walk as getMovieTrakPos but matching the handler type soun; a file with no sound
        /// trak gives -1.
        /// </summary>
        private long getSoundTrakPos(long origin)
        {
            long nextPos = origin;
            // origin以降を探索する
            while (nextPos < fileSize)
            {
                // まずは最初のtrakを探して
                long p_trak = getBoxPosition("trak", nextPos);

                // trakが無い場合は抜ける
                if (p_trak < 0)
                {
                    break;
                }

                // mdiaの中にあるかを確認する
                long p_mdia = getBoxPosition("mdia", p_trak + 8);
                if (p_mdia < 0)
                {
                    break;
                }
                // p_mdia の中にhdrlnがあるはず
                long p_hdlr = getBoxPosition("hdlr", p_mdia + 8);
                if (p_hdlr < 0)
                {
                    break;
                }

                // もしもsoundであるならば
                byte[] typeBytes = read(p_hdlr + 16, 4);
                if (typeBytes != null && Encoding.ASCII.GetString(typeBytes).Equals("soun"))
                {
                    // ヒットしたポジションを返せばいいと思う
                    return p_trak;
                }

                // もしもsoundでないのであれば、次のtrakを指定して再スタート
                byte[] trakSizeByte = read(p_trak, 4);
                int trakSize = BitConverter.ToInt32(trakSizeByte.Reverse().ToArray(), 0);
                if (trakSize < 8)
                {
                    break;
                }
                nextPos = p_trak + trakSize;

                continue;
            }
            return -1;
        }

        /// <summary>
        /// Walks boxes at one nesting level from origin, hopping by each box's size, and returns
        /// the offset of the first whose 4-character type equals tag, or -1. It doesn't descend
        /// into children; callers pass a parent's offset + 8 to search inside it, and the scan runs
        /// to fileSize rather than to the parent's end.
        /// </summary>
        private long getBoxPosition(string tag, long origin)
        {
            long next_pos = origin;

            // originから順にファイルを走査をする
            // tagが見つからない場合は -1 を返す
            while (next_pos >= 0 && next_pos + 8 <= fileSize)
            {
                byte[] sizeByte = read(next_pos, 4);
                byte[] typeByte = read(next_pos + 4, 4);
                if (sizeByte == null || typeByte == null)
                {
                    break;
                }

                uint size = BitConverter.ToUInt32(sizeByte.Reverse().ToArray(), 0);
                string type = Encoding.ASCII.GetString(typeByte);

                // Boxのチェックタイプが見つかった
                if (type.Equals(tag))
                {
                    return next_pos;
                }


                // A 32-bit size of 1 means the real size is the 64-bit value right after the type;
                // only mdat is read this way, and other boxes with size 1 fall to the size check
                // below and end the scan.
                if (type.Equals("mdat") && size == 1)
                {
                    // mdatでこれが1の場合は64bitに拡張されている
                    if (next_pos + 16 > fileSize)
                    {
                        break;
                    }
                    ulong largeSize = BitConverter.ToUInt64(read(next_pos + 8, 8).Reverse().ToArray(), 0);
                    // A large size below 16 can't cover its own header, and one past the file's
                    // end can't be real, so either stops the scan.
                    if (largeSize < 16 || largeSize > (ulong)(fileSize - next_pos))
                    {
                        break;
                    }
                    next_pos += (long)largeSize;
                }
                else
                {
                    // Sizes 0 through 7, including 0 for a box running to the end of the file,
                    // can't move past the header, so the scan stops instead of staying in place.
                    if (size < 8)
                    {
                        break;
                    }
                    next_pos = next_pos + size;
                }

            }
            return -1;
        }

        /// <summary>
        /// Reads the whole box at position into an MpegBox with its size, type and bytes. A
        /// negative position, a size under 8, a size past fileSize or a failed read all give a box
        /// whose data is null, which callers test; a 32-bit size of 2^31 or more reads negative and
        /// is rejected too.
        /// </summary>
        private MpegBox getBoxData(long position)
        {
            MpegBox data = new MpegBox();

            if (position < 0 || position + 8 > fileSize)
            {
                data.data = null;
                return data;
            }

            byte[] sizeByte = read(position, 4);
            byte[] typeByte = read(position + 4, 4);
            if (sizeByte == null || typeByte == null)
            {
                data.data = null;
                return data;
            }

            int size = BitConverter.ToInt32(sizeByte.Reverse().ToArray(),0);
            string type = Encoding.ASCII.GetString(typeByte);

            if (size < 8 || size > fileSize - position)
            {
                data.data = null;
                return data;
            }

            byte[] readByte = read(position, size);

            data.size = size;
            data.type = type;
            data.data = readByte;

            return data;
        }

        /// <summary>
        /// Appends boxData as the last child of the box in source and rewrites the first 4 bytes
        /// with the new total, big-endian. Example: a 2000-byte trak plus a 500-byte uuid box gives
        /// a 2500-byte array whose header reads 2500.
        /// </summary>
        private byte[] addBoxData(byte[] source, byte[] boxData)
        {
            byte[] destBytes = new byte[source.Length + boxData.Length];

            source.CopyTo(destBytes, 0);
            boxData.CopyTo(destBytes, source.Length);

            byte[] sizeBytes = BitConverter.GetBytes(destBytes.Length).Reverse().ToArray();
            sizeBytes.CopyTo(destBytes, 0);
            return destBytes;

        }

        // 読み込んで返す
        private byte[] read(long offset, long length)
        {
            // ----------------------------------
            // 指定したPositionから指定したLengthを読み込んで返す
            // ----------------------------------
            try
            {
                // Reads in chunks of at most 1024 bytes until length is filled; a zero-byte read
                // before that means the range runs past the end and null is returned. Any
                // exception, such as from a negative offset, also yields null, and a length of 0
                // returns an empty array.
                fileStream.Seek(offset, SeekOrigin.Begin);
                byte[] bufferData = new byte[length];

                int read = 0;
                long remains = length;
                int index = 0;

                while (remains > 0)
                {
                    read = fileStream.Read(bufferData, index, (int)Math.Min(1024, remains));
                    if (read <= 0)
                    {
                        return null;
                    }
                    index += read;
                    remains -= read;
                }

                return bufferData;
            }
            catch
            {
                return null;
            }
        }

        // コピーしてファイルに追記する
        private void copy(string srcPath, string destPath, long offset, long length)
        {
            // Opens its own read stream on srcPath, so it doesn't move fileStream's position.
            using (FileStream src = new FileStream(srcPath, FileMode.Open, FileAccess.Read))
            using (FileStream dest = new FileStream(destPath, FileMode.Append, FileAccess.Write))
            {
                src.Seek(offset, SeekOrigin.Begin);

                byte[] buffer = new byte[2048];
                int read = 0;
                long remains = length;

                while (remains > 0)
                {
                    // Copies up to length bytes in 2048-byte blocks and stops early when the
                    // source runs out, so a length beyond the file's end copies up to the end.
                    read = src.Read(buffer, 0, (int)Math.Min(2048, remains));
                    if (read == 0)
                        break;
                    dest.Write(buffer, 0, read);
                    remains -= read;
                }
            }

        }

        // ファイルにデータを追記する
        private void write(string destPath, byte[] data)
        {
            // Append mode keeps what copy already wrote to destPath.
            using (FileStream dest = new FileStream(destPath, FileMode.Append, FileAccess.Write))
            {
                dest.Write(data, 0, data.Length);
            }
        }

        // *************************************
        // ストリームの送信のためにSTCOをいじる必要がある
        // それを計算するための処理
        // *************************************
        public long getStcoPos(long trakPos)
        {
            // Follows trak, mdia, minf, stbl, stco, each searched among the children of the one
            // before; any missing step returns -1, which getBoxData then turns into a box with
            // null data.
            long p_mdia = getBoxPosition("mdia", trakPos + 8);
            if (p_mdia < 0)
            {
                return -1;
            }
            long p_minf = getBoxPosition("minf", p_mdia + 8);
            if (p_minf < 0)
            {
                return -1;
            }
            long p_stbl = getBoxPosition("stbl", p_minf + 8);
            if (p_stbl < 0)
            {
                return -1;
            }
            long p_stco = getBoxPosition("stco", p_stbl + 8);
            if (p_stco < 0)
            {
                return -1;
            }

            return p_stco;
        }

        /// <summary>
        /// Returns a copy of an stco box with each 32-bit chunk offset increased by offset; the
        /// input array is left as it was.
        /// </summary>
        public byte[] updateStco(byte[] stco,int offset)
        {
            byte[] stcoNew = new byte[stco.Length];
            stco.CopyTo(stcoNew, 0);

            // A box under 16 bytes has no room for the entry count, so it comes back unmodified.
            if (stco.Length < 16)
            {
                return stcoNew;
            }

            byte[] offsetCountByte = new byte[8];
            Buffer.BlockCopy(stco, 8, offsetCountByte, 0, 8);

            // Reversing bytes 8 to 15 and reading the first four gives bytes 12 to 15 as a
            // big-endian number, the entry count that follows the version/flags field.
            int offsetCount = BitConverter.ToInt32(offsetCountByte.Reverse().ToArray(),0);

            int pos = 16;
            // Entries start at byte 16; the loop stops at the declared count or the array's end,
            // whichever comes first. Example: an entry of 4096 with offset 300 becomes 4396.
            for (long i = 0; i < offsetCount && pos + 4 <= stco.Length; i++)
            {
                byte[] data = new byte[4];
                Buffer.BlockCopy(stco, pos, data, 0, 4);

                int old = BitConverter.ToInt32(data.Reverse().ToArray(), 0);
                int newData = old + offset;
                byte[] newByte = BitConverter.GetBytes(newData).Reverse().ToArray();

                Buffer.BlockCopy(newByte, 0, stcoNew, pos, 4);
                pos = pos + 4;
            }

            return stcoNew;
        }


        // -------------------------------------------
        // イベントハンドラ周り
        // -------------------------------------------
        [STAThread]
        public abstract void revokeToken();
        [STAThread]
        public abstract void oAuth();
        [STAThread]
        public abstract bool upload(UploadPrams parms, CancellationToken cToken);

        /// <summary>
        /// Delegates to YouTubeUpLoader.YouTubeOAuthState, which counts stored token files.
        /// </summary>
        public static bool checkYoutubeOAuthState()
        {
            return YouTubeUpLoader.YouTubeOAuthState();
        }

        // イベントハンドラ周りのイベント
        // ---------------------------------------
        // アップロード完了
        public event EventHandler UploadCompleted;
        /// <summary>
        /// Closes the shared fileStream before notifying, so listeners run after the source file is
        /// released.
        /// </summary>
        protected virtual void OnUploadCompleted(EventArgs e)
        {
            fileStream.Close();
            if (UploadCompleted != null)
                UploadCompleted(this, e);
        }

        // アップロード失敗
        public event EventHandler UploadFailed;
        /// <summary>
        /// Also closes fileStream first; e carries the exception behind the failure.
        /// </summary>
        protected virtual void OnUploadFailed(UploadEventArgs e)
        {
            fileStream.Close();
            if (UploadFailed != null)
                UploadFailed(this, e);
        }

        // インジケーターなどを更新するイベント用
        public event EventHandler Uploading;
        /// <summary>
        /// Raised for each progress report; YouTubeUpLoader fills sentBytes in the arguments it
        /// passes.
        /// </summary>
        protected virtual void OnUploading(EventArgs e)
        {
            if (Uploading != null)
                Uploading(this, e);
        }


        // Revoke
        public event EventHandler RevokeCompleted;
        protected virtual void OnRevokeCompleted(RevokeEventArgs e)
        {
            if (RevokeCompleted != null)
                RevokeCompleted(this, e);
        }
    
        // OAuth
        public event EventHandler OAuthCompleted;
        protected virtual void OnOAuthCompleted(OAuthEventArgs e)
        {
            if (OAuthCompleted != null)
                OAuthCompleted(this, e);
        }
    }

    // イベント用の引数
    // アップロードされた
    public class UploadEventArgs : EventArgs
    {
        /// <summary>
        /// Set on a failed upload; progress reports leave it null.
        /// </summary>
        public Exception exception;
        /// <summary>
        /// Bytes sent so far, filled on progress reports.
        /// </summary>
        public long sentBytes;
    }
    // 権限が無効になった
    public class RevokeEventArgs : EventArgs
    {
        /// <summary>
        /// False when the revoke threw, and exception then holds the error.
        /// </summary>
        public bool Succeeded;
        public Exception exception;
    }
    // OAuth認証が済んだかどうか
    public class OAuthEventArgs : EventArgs
    {
        /// <summary>
        /// False when authorization or the account lookup threw, and exception then holds the
        /// error.
        /// </summary>
        public bool Succeeded;
        public Exception exception;
    }
}
