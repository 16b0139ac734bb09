/*
 * Checks that DownloadH264, pointed by file URI at an archive with a bzip2 header but broken data,
 * fails on each of two calls to the same target.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using static GartaVia.Tests.TestData;

namespace GartaVia.Tests
{
    public class DownloadH264Tests
    {
        [Fact]
        public void Download_CorruptArchive_FailsAndLeavesNoLibrary()
        {
            var archive = Path.Combine(NewFolder(), "codec.dll.bz2");
            File.WriteAllBytes(archive, Encoding.ASCII.GetBytes("BZh91AY&SY broken archive"));
            var target = Path.Combine(NewFolder(), "codec");
            var download = new DownloadH264 { uri = new Uri(archive).AbsoluteUri };

            Assert.False(download.download(target));
            // the broken output is not taken for a library that is already there
            Assert.False(download.download(target));
        }
    }
}
