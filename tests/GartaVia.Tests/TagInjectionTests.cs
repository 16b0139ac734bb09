/*
 * Checks both spherical-tag injectors against generated MP4 files. Movie builds ftyp, moov and
 * mdat in one of four layouts. Given extra bytes, it also builds the expected result: the same
 * movie with those bytes at the end of the video trak and its box sizes and stco offsets
 * recomputed. For each injector, the test writes the output, finds the injected uuid box by its
 * identifier, checks its XML and compares the whole file with Movie(layout, tag). A file lacking a
 * moov or a video trak must make each injector return false and leave no output file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GartaVia.Models.MediaInfo;
using GartaVia.Utils;
using Xunit;
using static GartaVia.Tests.TestData;

namespace GartaVia.Tests
{
    /// <summary>
    /// The spherical tag that the panorama export (MovieTagInjection) and the YouTube upload
    /// (SNSUpLoader.injection) write into the encoded movie.
    /// </summary>
    public class TagInjectionTests
    {
        /// <summary>
        /// The 16 bytes the test searches for in the output; the injected box must carry them right
        /// after its "uuid" type, so its size field sits 8 bytes before them.
        /// </summary>
        static readonly byte[] SphericalId = { 0xFF, 0xCC, 0x82, 0x63, 0xF8, 0x55, 0x4A, 0x93, 0x88, 0x14, 0x58, 0x7A, 0x02, 0x52, 0x1F, 0xDD };

        /// <summary>
        /// Box order and trak order of the generated movie; MoovFirstVideoOnly matches no branch of
        /// Movie's trak choice, so it gets the default, the video trak alone.
        /// </summary>
        public enum Layout { MoovFirstSoundFirst, MoovFirstVideoOnly, MdatFirstVideoFirst, MoovFirstTimecodeLast }

        /// <summary>
        /// ftyp, moov (mvhd, traks with stco offsets pointing into mdat, udta) and mdat, in the
        /// given order; extra is appended at the end of the video trak.
        /// </summary>
        static byte[] Movie(Layout layout, byte[] extra)
        {
            var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("isom"), new byte[4]);
            var mdat = Box("mdat", Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            // Builds moov for a given file offset of mdat's payload, so the stco entries point at
            // bytes 0 and 32 (video), 16 (sound) and 48 (tmcd) inside the 64-byte payload.
            Func<int, byte[]> moov = mdatPayload =>
            {
                var video = Trak("vide", mdatPayload, mdatPayload + 32);
                // Drops the 8-byte trak header and boxes the body again with extra appended, so
                // the trak's size and the enclosing moov's size both include the extra bytes.
                video = Box("trak", video.Skip(8).Concat(extra).ToArray());
                var sound = Trak("soun", mdatPayload + 16);
                var traks = layout == Layout.MoovFirstSoundFirst ? new[] { sound, video }
                    : layout == Layout.MdatFirstVideoFirst ? new[] { video, sound }
                    : layout == Layout.MoovFirstTimecodeLast ? new[] { video, sound, Trak("tmcd", mdatPayload + 48) } : new[] { video };
                return Box("moov", new[] { Mvhd(1000, 2000) }.Concat(traks).Concat(new[] { Box("udta", Box("free", new byte[5])) }).ToArray());
            };
            // With mdat before moov, the payload starts after the 16-byte ftyp and mdat's 8-byte
            // header, at 24, and adding the tag does not move it.
            if (layout == Layout.MdatFirstVideoFirst)
                return ftyp.Concat(mdat).Concat(moov(ftyp.Length + 8)).ToArray();
            // moov's length does not depend on the offsets, which are fixed 4-byte fields, so a
            // first build at 0 measures it; the payload then starts at 16 + size + 8, and a tag in
            // moov shifts every offset by its length.
            int size = moov(0).Length;
            return ftyp.Concat(moov(ftyp.Length + size + 8)).Concat(mdat).ToArray();
        }

        /// <summary>
        /// Position of the first occurrence of part in data; First throws when there is none,
        /// failing the test at that point.
        /// </summary>
        static int IndexOf(byte[] data, byte[] part)
            => Enumerable.Range(0, data.Length - part.Length + 1).First(i => data.Skip(i).Take(part.Length).SequenceEqual(part));

        /// <summary>
        /// Both injectors under one signature, source and output paths in and success flag out,
        /// each asked for a mono tag.
        /// </summary>
        static IEnumerable<Func<string, string, bool>> Injectors()
        {
            yield return (source, output) => new MovieTagInjection { filePath = source }.Injection(MovieTagInjection.StereoMode.Mono, output);
            yield return (source, output) => new YouTubeUpLoader { filePath = source }.injection(SNSUpLoader.StereoMode.Mono, output);
        }

        [Theory]
        [InlineData(Layout.MoovFirstSoundFirst)]
        [InlineData(Layout.MoovFirstVideoOnly)]
        [InlineData(Layout.MdatFirstVideoFirst)]
        [InlineData(Layout.MoovFirstTimecodeLast)]
        public void Injection_AddsSphericalBoxToVideoTrak(Layout layout)
        {
            var folder = NewFolder();
            var source = Path.Combine(folder, "in.mp4");
            File.WriteAllBytes(source, Movie(layout, new byte[0]));

            foreach (var inject in Injectors())
            {
                var output = Path.Combine(folder, "out.mp4");
                // Existing output content; the exact comparison below only passes if the injector
                // replaces it.
                File.WriteAllText(output, "left over");
                Assert.True(inject(source, output));

                var result = File.ReadAllBytes(output);
                int idAt = IndexOf(result, SphericalId);
                Assert.Equal("uuid", Encoding.ASCII.GetString(result, idAt - 4, 4));
                // The uuid box's big-endian size sits 4 bytes before its type, so 8 bytes before
                // the identifier; reversing lets BitConverter read it on a little-endian machine.
                int tagSize = BitConverter.ToInt32(result.Skip(idAt - 8).Take(4).Reverse().ToArray(), 0);
                var tag = result.Skip(idAt - 8).Take(tagSize).ToArray();
                // The XML follows the 8-byte box header and the 16-byte identifier, hence offset
                // 24.
                var xml = Encoding.ASCII.GetString(tag, 24, tag.Length - 24);
                Assert.StartsWith("<?xml", xml);
                Assert.Contains("<GSpherical:Spherical>true</GSpherical:Spherical>", xml);
                Assert.DoesNotContain("StereoMode", xml);
                Assert.EndsWith("</rdf:SphericalVideo>", xml);
                // the same movie built with the tag in its video trak: sizes and offsets follow
                Assert.Equal(Movie(layout, tag), result);
                // Removed before the next injector, which again starts from the "left over" text.
                File.Delete(output);
            }
        }

        [Fact]
        public void Injection_WithoutMoovOrVideoTrak_WritesNothing()
        {
            var folder = NewFolder();
            var noMoov = Path.Combine(folder, "nomoov.mp4");
            // A movie with ftyp and mdat but no moov box.
            File.WriteAllBytes(noMoov, Box("ftyp", new byte[8]).Concat(Box("mdat", new byte[16])).ToArray());
            var noVideo = Path.Combine(folder, "novideo.mp4");
            // A moov whose only trak has a soun handler.
            File.WriteAllBytes(noVideo, Box("ftyp", new byte[8]).Concat(Box("moov", Mvhd(1000, 2000), Trak("soun", 40))).Concat(Box("mdat", new byte[16])).ToArray());

            foreach (var inject in Injectors())
            {
                var output = Path.Combine(folder, "out.mp4");
                Assert.False(inject(noMoov, output));
                Assert.False(inject(noVideo, output));
                // A failed injection must not leave any output file behind.
                Assert.False(File.Exists(output));
            }
        }
    }
}
