/*
 * Downloads a version record as JSON from a web endpoint, checks it and turns it into display
 * text. WebApi.GetVersionInfo calls GetResponse with a 10 second timeout. GetResponse sends a GET
 * request and reads the body as a VersionInfo. It keeps that object only when Validate passes.
 * Every outcome, including a bad status, an invalid payload, a timeout, cancellation or any other
 * exception, comes back in a WebApiResponse instead of being thrown.
 */
using GartaVia.Common;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace GartaVia.Models.Connection
{
    [DataContract]
    internal class VersionInfo
    {
        [DataMember]
        public int version;
        [DataMember]
        public string detail;
        [DataMember]
        public string url;

        static string NewlineString = "<br>";

        /// <summary>
        /// The version is packed as major*10000 + minor*100 + build. For example, 10203 gives major
        /// 1 and remainder 203, then minor 2 and build 3, so the result is "1.2.3". This is the
        /// same packing that ApplicationInfoRepository.Version uses.
        /// </summary>
        public string GetParsedVersion()
        {
            int original = this.version;
            int major = (int)Math.Floor(((double)original / 10000));
            int remainder = original - (major * 10000);
            int minor = (int)Math.Floor(((double)remainder / 100));
            int build = remainder - (minor * 100);

            return string.Concat(major, ".", minor, ".", build);
        }

        public string GetParsedDetail()
        {
            // Each "<br>" marker in detail becomes the platform newline. A null detail gives null.
            return this.detail?.Replace(VersionInfo.NewlineString, System.Environment.NewLine);
        }

        /// <summary>
        /// A record passes only with a positive version, a non-null detail and a non-empty url. An
        /// empty detail string is accepted.
        /// </summary>
        public bool Validate()
        {
            if (this.version <= 0)
                return false;

            if (this.detail == null)
                return false;

            if (this.url == null || this.url.Length == 0)
                return false;

            return true;
        }
    }
    /// <summary>
    /// IsSuccess is true only when the HTTP status was a success and the payload passed validation.
    /// StatusCode stays 0 when no response arrived. Exception is set only when the request or the
    /// parsing threw.
    /// </summary>
    public class WebApiResponse
    {
        public bool IsSuccess;
        public int StatusCode;
        public object Data;
        public Exception Exception;
    }


    public class WebApi
    {
        const double ConnectionTimeout = 30.0;

        static string VersionInfoURL = GartaVia.Properties.Resources.DActionVersionInfoAPIUrl;

        static async Task<WebApiResponse> GetResponse(System.Threading.CancellationToken cancellationToken, string url, Type resType, double connectionTimeout = ConnectionTimeout)
        {
            WebApiResponse result = new WebApiResponse();

            // A new client is created for every call and is disposed in the finally block, whether
            // the call succeeds or throws.
            HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(connectionTimeout) };
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(resType);

                using (HttpResponseMessage res = await client.GetAsync(url, cancellationToken))
                {
                    // IsSuccess first follows the HTTP status. It is turned back to false below if
                    // the body fails to parse into a valid record.
                    result.IsSuccess = res.IsSuccessStatusCode;
                    result.StatusCode = (int)res.StatusCode;

                    if (res.IsSuccessStatusCode)
                    {
                        using (System.IO.Stream s = await res.Content.ReadAsStreamAsync())
                        {
                            // The "as" cast yields null when the deserialized object is not a
                            // VersionInfo. That case is then handled like an invalid record.
                            VersionInfo info = serializer.ReadObject(s) as VersionInfo;

                            if (info?.Validate() == true)
                                result.Data = info;
                            else
                            {
                                result.Data = null;
                                result.IsSuccess = false;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // A timeout or a cancelled token also arrives here as an exception, so callers see
                // IsSuccess false with Exception set.
                result.IsSuccess = false;
                result.Exception = ex;
            }
            finally
            {
                client.Dispose();
            }
            return result;
        }

        public static async Task<WebApiResponse> GetVersionInfo(System.Threading.CancellationToken cancellationToken)
        {
            // Passes 10 seconds, overriding the 30 second default of GetResponse.
            var response = await GetResponse(cancellationToken, VersionInfoURL, typeof(VersionInfo), 10.0);

            return response;
        }
    }
}
