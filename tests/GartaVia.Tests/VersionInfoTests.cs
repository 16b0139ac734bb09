/*
 * Runs VersionInfoRepository against a local HttpListener bound to the configured version URL,
 * which answers requests in a fixed order. An invalid 200 body and a 500 must both come back as
 * failures carrying their status code. The next valid answer must come back as a success whose
 * version and detail parse as expected. From then on, the same result is returned without a
 * request. ParsingRules checks VersionInfo's validation and detail parsing without a server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using GartaVia.Models.Connection;
using GartaVia.Models.Repository;
using Xunit;

namespace GartaVia.Tests
{
    public class VersionInfoTests
    {
        /// <summary>
        /// Answers the configured version URL with the given responses, one a request.
        /// </summary>
        static Task Serve(HttpListener listener, Queue<KeyValuePair<int, string>> answers)
        {
            // Runs on a pool thread so the test can await each request while the listener answers;
            // the loop ends after the last queued answer, which completes the task.
            return Task.Run(() =>
            {
                while (answers.Count > 0)
                {
                    // Blocks until the next request arrives; only this task touches the queue.
                    var context = listener.GetContext();
                    var answer = answers.Dequeue();
                    var body = Encoding.UTF8.GetBytes(answer.Value);
                    context.Response.StatusCode = answer.Key;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        [Fact]
        public async Task GetVersionInfo_ReportsFailuresAndKeepsTheFirstSuccess()
        {
            var url = GartaVia.Properties.Resources.DActionVersionInfoAPIUrl;
            var listener = new HttpListener();
            // HttpListener prefixes must end in a slash, so one is added whatever the resource
            // holds.
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            try
            {
                var server = Serve(listener, new Queue<KeyValuePair<int, string>>(new[]
                {
                    new KeyValuePair<int, string>(200, "{\"version\":10203,\"detail\":\"x\",\"url\":\"\"}"),
                    new KeyValuePair<int, string>(500, "{}"),
                    new KeyValuePair<int, string>(200, "{\"version\":10203,\"detail\":\"Faster<br>Smaller\",\"url\":\"http://localhost/dl\"}"),
                }));
                // SharedInstance keeps its state between calls, so the test expects no earlier
                // success in the process.
                var repository = VersionInfoRepository.SharedInstance();

                // This 200 body has an empty url, and the repository must report it as a failure
                // that keeps status 200 and holds no Data.
                var invalid = await repository.GetVersionInfo();
                Assert.False(invalid.IsSuccess);
                Assert.Equal(200, invalid.StatusCode);
                Assert.Null(invalid.Data);

                var error = await repository.GetVersionInfo();
                Assert.False(error.IsSuccess);
                Assert.Equal(500, error.StatusCode);

                // Counts the start and completion callbacks, each expected once for the single
                // request made.
                int started = 0, completed = 0;
                var newer = await repository.GetVersionInfo(() => started++, () => completed++);
                Assert.True(newer.IsSuccess);
                var info = (VersionInfo)newer.Data;
                // The served version 10203 has to exceed the application's own version.
                Assert.True(info.version > ApplicationInfoRepository.Version());
                // 10203 reads as 1, 02, 03, shown without leading zeros as 1.2.3; in the detail,
                // <br> becomes a line break.
                Assert.Equal("1.2.3", info.GetParsedVersion());
                Assert.Equal("Faster" + Environment.NewLine + "Smaller", info.GetParsedDetail());
                Assert.Equal(new[] { 1, 1 }, new[] { started, completed });
                // All three answers have been sent, so the server task has ended.
                await server;

                // the success is kept: no further request, no callbacks
                Assert.Same(newer, await repository.GetVersionInfo(() => started++, () => completed++));
                Assert.Equal(1, started);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ParsingRules()
        {
            // A detail left null parses to null and fails Validate, while an empty detail passes.
            Assert.Null(new VersionInfo().GetParsedDetail());
            Assert.False(new VersionInfo { version = 1, detail = null, url = "u" }.Validate());
            Assert.True(new VersionInfo { version = 1, detail = "", url = "u" }.Validate());
        }
    }
}
