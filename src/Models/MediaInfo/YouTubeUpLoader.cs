/*
 * Uploads a video to YouTube for the current user through the Google API client and manages the
 * OAuth token that allows it. Authorization goes through GoogleWebAuthorizationBroker with tokens
 * kept in a file store under the user's application-data folder, shared by oAuth, upload and
 * revokeToken and checked by YouTubeOAuthState. Each of the three instance operations starts an
 * async void worker and returns before the work ends, so outcomes arrive only through the base
 * class's OAuthCompleted, Uploading, UploadCompleted, UploadFailed and RevokeCompleted events.
 * init wipes the token folder and the saved account name when the app version changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using GartaVia.Common;

namespace GartaVia.Models.MediaInfo
{
    class YouTubeUpLoader : SNSUpLoader
    {
        public YouTubeUpLoader() {

        }

        // google token directory
        // -------------------------------------------
        private static String YOUTUBE_CLIENT_ID = "YOUR_YOUTUBE_CLIENT_ID";
        private static String YOUTUBE_CLIENT_SECRET = "YOUR_YOUTUBE_CLIENT_SECRET";
        /// <summary>
        /// Folder name under the application-data folder that holds stored tokens; every method
        /// here builds the same path from it.
        /// </summary>
        public static String GOOGLE_TOKEN_DIRECTORY = "Google.Apis.Auth";

        // -------------------------------------------
        // google oauth
        // -------------------------------------------
        public override void oAuth( ) {
            runOAuthYouTube();
        }

        /// <summary>
        /// Authorizes with both the upload and profile scopes, reusing a stored token when one
        /// exists, then fetches the account's display name and saves it in UserSettings. Success or
        /// any exception ends in exactly one OAuthCompleted.
        /// </summary>
        private async void
        runOAuthYouTube()
        {
            OAuthEventArgs eventArgs = new OAuthEventArgs();
            try
            {
                // token directory
                string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                directory = System.IO.Path.Combine(directory, GOOGLE_TOKEN_DIRECTORY);

                // oauth apprication info
                ClientSecrets secrets = new ClientSecrets
                {
                    ClientId = YOUTUBE_CLIENT_ID,
                    ClientSecret = YOUTUBE_CLIENT_SECRET
                };

                UserCredential credential = await  GoogleWebAuthorizationBroker.AuthorizeAsync(
                    secrets,
                    new[] { YouTubeService.Scope.YoutubeUpload,
                            Google.Apis.Oauth2.v2.Oauth2Service.Scope.UserinfoProfile },
                    "user",
                    CancellationToken.None,
                    new FileDataStore(directory, true),
                    new AccessCodeReceiver()
                );

                // YouTube権限取得 + アカウント名取得
                var userInfo = await new Google.Apis.Oauth2.v2.Oauth2Service(
                        new BaseClientService.Initializer()
                        {
                            HttpClientInitializer = credential,
                            ApplicationName = Assembly.GetExecutingAssembly().GetName().Name
                        }).Userinfo.Get().ExecuteAsync();

                UserSettings.SetYoutubeAccountName(userInfo.Name);
            }
            catch (Exception e)
            {
                eventArgs.exception = e;
                eventArgs.Succeeded = false;
                this.OnOAuthCompleted(eventArgs);
                return;
            }
            eventArgs.Succeeded = true;
            this.OnOAuthCompleted(eventArgs);
        }

        // -------------------------------------------
        // YouTubeにアップロードする
        // -------------------------------------------
        public override bool upload(UploadPrams parms, CancellationToken cToken)
        {
            // Stored on the instance before starting, since runUploadYouTube reads uploadParams
            // and filePath from there.
            uploadParams = parms;
            filePath = parms.filePath;

            try
            {
                // runUploadYouTube is async void, so this returns once its first await yields; the
                // true returned below does not reflect the outcome.
                runUploadYouTube(cToken);
            }
            catch (AggregateException e) {
                UploadEventArgs eventArgs = new UploadEventArgs();
                eventArgs.exception = e;
                OnUploadFailed(eventArgs);
            }

            return true;
        }

        /// <summary>
        /// Authorizes, builds the video's snippet and status from uploadParams, and streams
        /// filePath through an insert request, wiring progress and response handlers before the
        /// upload starts.
        /// </summary>
        private async void
        runUploadYouTube(CancellationToken cToken) {
            // Once the upload runs, its progress events report a failure or a cancel.
            bool uploadStarted = false;
            try {
                // token directory
                string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                directory = System.IO.Path.Combine(directory, GOOGLE_TOKEN_DIRECTORY);

                // oauth apprication info
                ClientSecrets secrets = new ClientSecrets
                {
                    ClientId = YOUTUBE_CLIENT_ID,
                    ClientSecret = YOUTUBE_CLIENT_SECRET
                };

                // Passing cToken lets a cancel interrupt authorization as well as the upload
                // itself.
                UserCredential credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                    secrets,
                    new[] { YouTubeService.Scope.YoutubeUpload,
                            Google.Apis.Oauth2.v2.Oauth2Service.Scope.UserinfoProfile
                    },
                    "user",
                    cToken,
                    new FileDataStore(directory, true),
                    new AccessCodeReceiver()
                );
                
                var youtubeService = new YouTubeService(new BaseClientService.Initializer() {
                    HttpClientInitializer = credential,
                    ApplicationName = Assembly.GetExecutingAssembly().GetName().Name
                });

                var video = new Video();

                // snippet
                video.Snippet = new VideoSnippet();
                video.Snippet.Title = uploadParams.title;
                video.Snippet.Description = uploadParams.description;
                video.Snippet.Tags = uploadParams.tags;
                video.Snippet.CategoryId = uploadParams.categoryId;

                // status
                video.Status = new VideoStatus();
                // 保存と公開とか設定
                string videoPublic = "private";
                // Public and Unlisted map to their API strings; Private and FriendOfFriend both
                // stay private.
                if (uploadParams.privacyState == PrivacyState.Public)
                    videoPublic = "public";
                if (uploadParams.privacyState == PrivacyState.Unlisted)
                    videoPublic = "unlisted";
                video.Status.PrivacyStatus = videoPublic;

                // Assigning the base fileStream lets OnUploadCompleted and OnUploadFailed close
                // it; the using block closes it again when UploadAsync finishes.
                using (fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The part list tells the API which parts of video, snippet and status, to
                    // write with the upload.
                    var videosInsertRequest = youtubeService.Videos.Insert(video, "snippet,status", fileStream, "video/*");

                    videosInsertRequest.ProgressChanged += videosInsertRequest_ProgressChanged;
                    videosInsertRequest.ResponseReceived += videosInsertRequest_ResponseReceived;

                    uploadStarted = true;
                    await videosInsertRequest.UploadAsync(cToken);
                } 
            }
            catch (TaskCanceledException e)
            {
                UploadEventArgs eventArgs = new UploadEventArgs();
                eventArgs.exception = e;
                // A cancel that comes before the upload starts is reported here as a failure.
                if (!uploadStarted)
                {
                    OnUploadFailed(eventArgs);
                }
            }
            catch (Exception e)
            {
                UploadEventArgs eventArgs = new UploadEventArgs();
                eventArgs.exception = e;
                OnUploadFailed(eventArgs);
            }
        }

        /// <summary>
        /// Only Uploading and Failed are acted on; other statuses such as Completed are ignored,
        /// since success is reported by videosInsertRequest_ResponseReceived once the created video
        /// comes back.
        /// </summary>
        void videosInsertRequest_ProgressChanged(IUploadProgress progress)
        {
            UploadEventArgs eventArgs = new UploadEventArgs();
            switch (progress.Status)
            {
                case UploadStatus.Uploading:
                    Console.WriteLine("{0} bytes sent.", progress.BytesSent);
                    eventArgs.sentBytes = progress.BytesSent;
                    this.OnUploading(eventArgs);
                    break;

                case UploadStatus.Failed:
                    Console.WriteLine("An error prevented the upload from completing.\n{0}", progress.Exception);
                    eventArgs.exception = progress.Exception;
                    this.OnUploadFailed(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// Runs when the API returns the created video resource; this is the only path that raises
        /// UploadCompleted.
        /// </summary>
        void videosInsertRequest_ResponseReceived(Video video)
        {
            Console.WriteLine("Video id '{0}' was successfully uploaded.", video.Id);
            this.OnUploadCompleted(new EventArgs());
        }

        // ------------------------------------------
        // Revoke Access Token
        // ------------------------------------------
        public override void revokeToken()
        {
            revokeYoutubeToken();
        }

        /// <summary>
        /// Does nothing, and raises no event, when no token files exist. Otherwise it loads the
        /// stored credential, refreshes and revokes it, and clears the saved account name; success
        /// or an exception ends in one RevokeCompleted.
        /// </summary>
        private async void
        revokeYoutubeToken()
        {
            if (!checkYoutubeOAuthState())
            {
                return;
            }
            RevokeEventArgs eventArgs = new RevokeEventArgs();
            try
            {
                // token directory
                string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                directory = System.IO.Path.Combine(directory, GOOGLE_TOKEN_DIRECTORY);

                // oauth apprication info
                ClientSecrets secrets = new ClientSecrets
                {
                    ClientId = YOUTUBE_CLIENT_ID,
                    ClientSecret = YOUTUBE_CLIENT_SECRET
                };

                UserCredential credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                    secrets,
                    new[] { YouTubeService.Scope.YoutubeUpload },
                    "user",
                    CancellationToken.None,
                    new FileDataStore(directory, true),
                    new AccessCodeReceiver()
                );


                await credential.RefreshTokenAsync(CancellationToken.None);
                await credential.RevokeTokenAsync(CancellationToken.None);

                UserSettings.SetYoutubeAccountName(null);
            }
            catch (Exception e)
            {
                eventArgs.exception = e;
                eventArgs.Succeeded = false;
                this.OnRevokeCompleted(eventArgs);
                return;
            }
            eventArgs.Succeeded = true;
            this.OnRevokeCompleted(eventArgs);
        }

        // トークンがあるかどうかでチェック
        public static bool YouTubeOAuthState()
        {
            // tokenのdirectoryの文字列
            string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            directory = System.IO.Path.Combine(directory, GOOGLE_TOKEN_DIRECTORY);

            // A missing folder makes GetFiles throw, which counts as not authorized; any file in
            // the folder or its subfolders counts as a token.
            try
            {
                // directory内のファイル数が0より大きければTrue
                int count = Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Count();
                return count != 0 ? true : false;
            }
            catch (Exception)
            {
                return false;
            }
        }


        // -------------------------------------------
        // アプリの更新などでtoken情報を消す
        // -------------------------------------------
        public static void init() {
            // Runs only after an app version change; then the saved account name and the whole
            // token folder are cleared, so the next operation has to authorize again.
            if (!UserSettings.IsAppVersionChanged())
            {
                return;
            }
            UserSettings.SetYoutubeAccountName(null);

            // -------------------------------
            // token directoryを消す
            string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            directory = System.IO.Path.Combine(directory, GOOGLE_TOKEN_DIRECTORY);

            // Deletion errors are swallowed, so init never throws because of a file it couldn't
            // remove.
            try
            {
                Delete(directory);
            }
            catch (Exception)
            {

            }
        }

        // dir なので
        public static void Delete(string targetDirectoryPath) {
            // Removes a folder tree bottom-up: files first, with attributes reset to Normal so
            // read-only files can be deleted, then each subfolder by recursion, and last the
            // now-empty folder with a non-recursive delete. A missing folder is a no-op.
            if (!Directory.Exists(targetDirectoryPath))
                return;

            foreach(string filePath in Directory.GetFiles(targetDirectoryPath)) {
                File.SetAttributes(filePath, FileAttributes.Normal);

                File.Delete(filePath);
            }

            foreach(string dstPath in Directory.GetDirectories(targetDirectoryPath)) {
                Delete(dstPath);
            }

            Directory.Delete(targetDirectoryPath, false);
        }

    }

}
