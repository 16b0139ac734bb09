/*
 * Signs a user in to Facebook through a modal login window and keeps the access token and user id
 * in static fields shared by every instance. It uploads a video file to the Graph API with
 * progress and cancellation, and on sign-out it revokes the app's permissions. UploadFile returns
 * at once while either field is null, so sign-in has to succeed first. Results go out through
 * OnOAuthCompleted, OnRevokeCompleted, OnUploading, OnUploadCompleted and OnUploadFailed. Cookies
 * for facebook.com are cleared by init, by a failed sign-in and at the start of every sign-out.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using System.Windows;
using GartaVia.Views;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using GartaVia.Common;
using GartaVia.ViewModels;
using System.Threading;
using System.Threading.Tasks;

namespace GartaVia.Models.MediaInfo
{
    class FacebookUpLoader : SNSUpLoader
    {
        /// <summary>
        /// Each value is an index into privacies, so the enum order and the array order have to
        /// match.
        /// </summary>
        public enum Privacy
        {
            EVERYONE=0,
            ALL_FRIENDS=1,
            FRIENDS_OF_FRIENDS=2,
            SELF=3
        }
        /// <summary>
        /// The session counts as signed in only while both static fields are non-null;
        /// requestUserId sets them, and init and signout clear them.
        /// </summary>
        private static string access_token;
        private static string user_id;
        /// <summary>
        /// Set by UploadFile and reset to null when the upload finishes, so cancelUploadFile only
        /// acts while a transfer is running.
        /// </summary>
        private MyWebClient uploadClient;
        private String[] privacies = { "EVERYONE", "ALL_FRIENDS", "FRIENDS_OF_FRIENDS", "SELF" };

        /// <summary>
        /// Drops the session, the stored account name and the facebook.com cookies without
        /// contacting the server.
        /// </summary>
        public static void init()
        {
            DeleteEveryCookie();
            UserSettings.SetFacebookAccountName(null);
            access_token = null;
            user_id = null;
        }

        public FacebookUpLoader()
        {
            title = "";
            description = "";
        }

        //oAuth
        public override void oAuth()
        {
            // requestOAuth blocks on a modal dialog and a web request, so the completion event is
            // raised synchronously inside this call.
            OAuthEventArgs e = new OAuthEventArgs();
            e.Succeeded = requestOAuth();
            if (!e.Succeeded)
            {
                DeleteEveryCookie();
            }
            OnOAuthCompleted(e);
        }

        public override void revokeToken()
        {
            // signout does all its work synchronously and raises the revoke event itself.
            signout();
        }

        //upload file
        public override bool upload(UploadPrams parms, CancellationToken cToken)
        {
            // UploadFile only starts an asynchronous transfer, so true means the request was
            // started (or skipped while signed out), not that it succeeded; the outcome arrives
            // later in OnUploadFileCompleted.
            try {
                uploadParams = parms;
                this.filePath = parms.filePath;
                this.UploadFile(cToken);
            } catch (TaskCanceledException e ) {
                UploadEventArgs ee = new UploadEventArgs();
                ee.exception = e;
                OnUploadCompleted(ee);
            }
            return true;
        }
        public string title { get; set; }
        public string description { get; set; }

        private void FileUploadProgress(long bytesSent, long totalBytesToSend) {
            // Only the sent byte count is passed on; the total size is dropped here.
            UploadEventArgs e = new UploadEventArgs();
            e.sentBytes = bytesSent;
            OnUploading(e);
        }


        private void SignoutCompleted(bool success)
        {
            RevokeEventArgs e = new RevokeEventArgs();
            e.Succeeded = success;
            OnRevokeCompleted(e);
            Console.WriteLine(" completed: {0}", success ? "サインアウト成功" : "サインアウト失敗");
        }

        private bool requestOAuth()
        {
            // An existing session short-circuits sign-in, so no window opens.
            if (access_token != null && user_id != null)
            {
                return true;
            }
            // SingleOrDefault gives null when no window is active, and the login dialog then has
            // no owner.
            var currentWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            FacebookOAuthWindow wnd = new FacebookOAuthWindow() { Owner = currentWindow };
            if (wnd.ShowDialog() == true)
            {
                FacebookOAuthWindowViewModel vm = (FacebookOAuthWindowViewModel)wnd.DataContext;
                // A token is accepted only if the dialog returned true and its view model holds
                // one; the token is then checked by asking Graph for the user.
                if (vm != null && vm.Token != null)
                {
                    return requestUserId(vm.Token);
                }
            }
            return false;
        }

        /// <summary>
        /// Receives the id and name fields from the JSON returned by the /me request.
        /// </summary>
        [DataContract]
        private class UserIdResponse
        {
            [DataMember]
            public string id { get; set; }
            [DataMember]
            public string name { get; set; }
        }

        public bool requestUserId(string token)
        {
            UserIdResponse userId;
            try
            {
                var webClient = new WebClient();
                var query = new NameValueCollection();
                query.Add("access_token", token);
                webClient.QueryString = query;
                var url = new Uri("https://graph.facebook.com/me");

                var responseStream = webClient.OpenRead(url);
                var enc = Encoding.GetEncoding("UTF-8");
                StreamReader r = new StreamReader(responseStream, enc);
                string data = r.ReadToEnd();

                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(UserIdResponse));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    userId = (UserIdResponse)ser.ReadObject(stream);
                }
                r.Close();
                responseStream.Close();
            }
            catch (Exception)
            {
                return false;
            }
            access_token = token;
            user_id = userId.id;
            UserSettings.SetFacebookAccountName(userId.name);
            return true;
        }

        public void UploadFile(CancellationToken cToken)
        {
            if (access_token == null || user_id == null)
            {
                return;
            }
            string url = "https://graph-video.facebook.com/v2.8/" + user_id + "/videos";
            
            // Fixed to SELF: index 3 selects "SELF", so the privacy query value becomes {"value":
            // "SELF"}.
            int privacy = (int)Privacy.SELF;
            string res = "";
            res += "{\"value\": \"";
            res += privacies[privacy];
            res += "\"}";

            // MyWebClient gives the long timeout and unbuffered writes that a large video upload
            // needs.
            uploadClient = new MyWebClient();
            var query = new NameValueCollection();
            query.Add("access_token", access_token);
            query.Add("title", uploadParams.title);
            query.Add("description", uploadParams.description);
            query.Add("privacy", res);
            uploadClient.QueryString = query;
            var apiUrl = new Uri(url);
            uploadClient.UploadProgressChanged += OnUploadProgress;
            uploadClient.UploadFileCompleted += OnUploadFileCompleted;
            // Cancelling the token calls CancelAsync, and the completion handler then sees
            // Cancelled and reports a TaskCanceledException.
            cToken.Register(uploadClient.CancelAsync);
            // The file is streamed as the POST body; the method returns before the transfer ends.
            uploadClient.UploadFileAsync(apiUrl, "POST", filePath);
        }

        private void OnUploadProgress(object sender, UploadProgressChangedEventArgs e)
        {
            FileUploadProgress(e.BytesSent, e.TotalBytesToSend);
        }
        /// <summary>
        /// Maps the outcome: cancellation becomes TaskCanceledException, any other error becomes a
        /// bare Exception without the original error, and otherwise completion is reported with no
        /// exception.
        /// </summary>
        private void OnUploadFileCompleted(object sender, UploadFileCompletedEventArgs e) {
            UploadEventArgs ee = new UploadEventArgs();
            if (e.Cancelled)
            {
                ee.exception = new TaskCanceledException();
                OnUploadFailed(ee);
            }
            else if (e.Error != null)
            {
                ee.exception = new Exception();
                OnUploadFailed(ee);
            }
            else
            {
                OnUploadCompleted(ee);
            }
            this.uploadClient = null;
        }

        public void cancelUploadFile()
        {
            if (this.uploadClient != null)
            {
                this.uploadClient.CancelAsync();
            }
        }

        /// <summary>
        /// Receives the success field of the permission-delete response as a string, so the code
        /// compares it with "true".
        /// </summary>
        [DataContract]
        private class SignoutResponse
        {
            [DataMember]
            public string success { get; set; }
        }

        public void signout()
        {
            // Cookies go first, so the login window's session is gone even if the revoke request
            // fails.
            DeleteEveryCookie();
            // Only when both fields are null does it report success without a request; if just one
            // is set, the DELETE is still sent.
            if (access_token == null && user_id == null )
            {
                SignoutCompleted(true);
                return;
            }
            try
            {
                // The account name is cleared before the request, so it stays cleared whatever the
                // server answers.
                UserSettings.SetFacebookAccountName(null);
                String APIUrl = "https://graph.facebook.com/v2.8/" + user_id + "/permissions?access_token=" + access_token;
                // Sends DELETE to /permissions for the user, which revokes the app's grant for
                // this token.
                var webRequest = WebRequest.Create(APIUrl);
                webRequest.Method = "DELETE";
                var response = (HttpWebResponse)webRequest.GetResponse();
                Stream r = response.GetResponseStream();
                Encoding enc = Encoding.GetEncoding("UTF-8");
                StreamReader sr = new StreamReader(r, enc);
                string data = sr.ReadToEnd();
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(SignoutResponse));
                using (MemoryStream m = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    SignoutResponse signoutResponse = (SignoutResponse)ser.ReadObject(m);
                    Console.WriteLine("     success: {0}", signoutResponse.success);
                    // Success holds only when the response's success field is exactly "true"; a
                    // missing field throws and falls to the catch, which reports failure. The
                    // session is cleared before handlers are told.
                    access_token = null;
                    user_id = null;
                    SignoutCompleted( signoutResponse.success.Equals("true") );
                }
                sr.Close();
                r.Close();
            }
            catch (Exception)
            {
                // Any failure still drops the local session, so after signout the user is always
                // signed out locally.
                access_token = null;
                user_id = null;
                SignoutCompleted(false);
            }
        }

        // 認証済みかどうか
        public static bool FacebookOAuthState()
        {
            return access_token != null && user_id != null;
        }


        //その他処理
        // クッキー削除
        static void DeleteEveryCookie()
        {
            var domain = new Uri("https://www.facebook.com");

            var cookies = string.Empty;
            try
            {
                cookies = Application.GetCookie(domain);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }

            if (String.IsNullOrEmpty(cookies) != true)
            {
                // For "a=1; b=2" the names "a" and "b" are rewritten; an entry with no '=' or
                // starting with '=' is skipped.
                foreach (var cookie in cookies.Split(';'))
                {
                    if (cookie.IndexOf('=') > 0)
                    {
                        try
                        {
                            // An expiry one day in the past, in RFC 1123 form ("R"), makes the
                            // cookie store discard the cookie.
                            DateTime expiredTime = DateTime.UtcNow - TimeSpan.FromDays(1);
                            var removedCookie = string.Format("{0}=; expires={1}; path=/; domain=.facebook.com", cookie.Substring(0, cookie.IndexOf('=')).Trim(), expiredTime.ToString("R"));
                            Application.SetCookie(domain, removedCookie);
                        }
                        catch (Exception)
                        {
                            // 削除に失敗した場合は何もしない
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Raises the request timeout to 3,600,000 ms (one hour) and turns off write buffering, so
        /// the file is streamed instead of being held whole in memory.
        /// </summary>
        private class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                var request = base.GetWebRequest(uri);
                request.Timeout = 3600000; //1時間

                var httpRequest = request as HttpWebRequest;
                if (httpRequest != null)
                {
                    httpRequest.AllowWriteStreamBuffering = false;
                }

                return request;
            }
        }
    }

}
