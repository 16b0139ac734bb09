/*
 * Uploads the selected media to a video service when its trigger fires. It collects a title,
 * description, size, privacy and camera direction from a modal window, signs in, converts the
 * inputs through EquirectangularTransform2 into one temporary file, and uploads an injected .mov
 * copy of that file. Control passes along a chain of callbacks: Invoke starts OAuth,
 * OnOAuthCompleted starts the transform, OnEquirectangularTransform2Complete starts the upload,
 * and the upload events finish the run. Work on the encoding and upload threads is queued onto the
 * dispatcher, and progress is shown in one cancelable ProgressDialog. Once the transform has
 * started, every outcome deletes all files in the temp directory.
 */
using GartaVia.Common.Messages;
using GartaVia.Models.MediaInfo;
using GartaVia.Player;
using GartaVia.Properties;
using GartaVia.Utils;
using GartaVia.Views;
using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace GartaVia.Common.Actions
{
     /// <summary>
     /// With Message as the content property, XAML can give the SNSUploadMessage as element content
     /// instead of through an attribute.
     /// </summary>
     [ContentProperty("Message")]
    class SNSUploadAction : TriggerAction<DependencyObject>
    {
        // dependency properties
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(SNSUploadMessage), typeof(SNSUploadAction), new PropertyMetadata());

        // Output size (HD)
        static private int OutputSizeHDWidth  = 1920;
        /// <summary>
        /// At 1920 by 960, the HD output is twice as wide as it is high.
        /// </summary>
        static private int OutputSizeHDHeight = 960;

        // Output size (4K)
        static private int OutputSize4KWidth  = 3840;
        /// <summary>
        /// The 4K output keeps the same 2:1 shape at 3840 by 1920.
        /// </summary>
        static private int OutputSize4KHeight = 1920;




        /// <summary>
        /// Stays null until ShowProgressDialog runs, so the progress helpers can only use it after
        /// the transform has started.
        /// </summary>
        private ProgressDialog pDialog = null;

        // for upload

        private long UploadFileTotalSize = 0;
        /// <summary>
        /// Limited in Invoke to 100 characters; null or empty is allowed through.
        /// </summary>
        private string Title             = null;
        /// <summary>
        /// Limited in Invoke to 5000 characters; null or empty is allowed through.
        /// </summary>
        private string Description       = null;

        /// <summary>
        /// Copied from the message and passed unchanged to ProcessFiles.
        /// </summary>
        private string[] InputFilePaths     = null;
        /// <summary>
        /// The temp path the transform writes to; StartUpload derives the injected file's name from
        /// it.
        /// </summary>
        private string OutputFilePath       = null;
        private SNSSizeType  SNSSizeType;
        private SNSPrivacyType SNSPrivacyType;
        private CameraDirectionType CameraDirectionType;

        /// <summary>
        /// Taken from message.InputGamma and passed straight to ProcessFiles.
        /// </summary>
        private int Gamma = 0;

        /// <summary>
        /// Created by StartUpload and set back to null by both upload end handlers. It is only
        /// non-null while an upload can still be cancelled.
        /// </summary>
        private CancellationTokenSource cTokenSource = null;

        /// <summary>
        /// Set only by the dialog's cancel handler. The transform-complete handler checks it so
        /// that a cancelled run cleans up instead of starting the upload.
        /// </summary>
        private bool isCanceled = false;

        public SNSUploadMessage Message
        {
            get { return (SNSUploadMessage)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Checks the message, opens the settings window, stores the choices and starts OAuth. The
        /// rest of the run continues in OnOAuthCompleted.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            SNSUploadMessage message = parameter as SNSUploadMessage ;
            // A bound Message overrides whatever the trigger passed as its parameter.
            if (Message != null)
            {
                message = Message;
            }

            if (message == null)
            {
                DisplayErrorMessage(Languages.ErrorMessageSourceFileNotSelected);
                return;
            }

            // An empty path array counts as no selection, the same as a null message.
            if (message.InputFilePaths == null || message.InputFilePaths.Count() == 0)
            {
                DisplayErrorMessage(Languages.ErrorMessageSourceFileNotSelected);
                return;
            }

            SNSType snsType = SNSType.NONE;

            // The message carries a plain integer: 1 selects Facebook and 2 selects YouTube. Any
            // other value returns silently, with no error shown.
            if (message.SNSType == 1)
            {
                snsType = SNSType.FACEBOOK;
            }
            else if(message.SNSType == 2)
            {
                snsType = SNSType.YOUTUBE;
            }
            else
            {
                return;
            }

            // init

            this.pDialog = null;
            // The action object lives as long as its trigger, so state left from an earlier run is
            // cleared here before the new run starts.
            this.UploadFileTotalSize = 0;
            this.Title = null;
            this.Description = null;

            this.InputFilePaths = null;
            this.OutputFilePath = null;
            this.SNSSizeType = SNSSizeType.SizeHD;
            this.SNSPrivacyType = SNSPrivacyType.Private;
            this.CameraDirectionType = CameraDirectionType.Downward;
            this.cTokenSource = null;
            this.isCanceled   = false;


            this.InputFilePaths = message.InputFilePaths;
            this.Gamma = message.InputGamma;

            Window window = Window.GetWindow(AssociatedObject);

            SNSUploadWindow ownWindow = new SNSUploadWindow(snsType);
            ownWindow.Owner = window;

            // ShowDialog blocks until the window closes. A result of false or null ends the run
            // with nothing started.
            bool? dialogRet = ownWindow.ShowDialog();
            if (dialogRet == true)
            {
                GartaVia.ViewModels.SNSUploadWindowViewModel dialogVM = (GartaVia.ViewModels.SNSUploadWindowViewModel)ownWindow.DataContext;

                this.Title       = dialogVM.Title;
                // A title over 100 characters aborts the whole run at this point; nothing has been
                // converted or uploaded yet.
                if (!string.IsNullOrEmpty(this.Title) && this.Title.Length > 100)
                {
                    DisplayErrorMessage(Languages.ErrorMessageTitleLengthOver);
                    return;
                }
                this.Description = dialogVM.Description;
                if (!string.IsNullOrEmpty(this.Description) && this.Description.Length > 5000)
                {
                    DisplayErrorMessage(Languages.ErrorMessageDescriptionLengthOver);
                    return;
                }
                this.SNSSizeType = dialogVM.SNSSizeType;
                this.SNSPrivacyType = dialogVM.SNSPrivacyType;
                this.CameraDirectionType = dialogVM.CameraDirectionType;
            }
            else
            {
                return;
            }

            // The transform will write its output to this temp path.
            OutputFilePath = FilePathUtil.GetTmpFilePath();

            // A YouTubeUpLoader is created whichever service was chosen; snsType only changes the
            // settings window. Each run subscribes a fresh instance.
            uploader = new YouTubeUpLoader();
            uploader.OAuthCompleted += OnOAuthCompleted;
            uploader.oAuth();
        }


        /// <summary>
        /// Set per Invoke; StartUpload later reuses the same instance for injection and upload.
        /// </summary>
        private SNSUpLoader uploader;
        private void OnOAuthCompleted(object sender, EventArgs e)
        {
            OAuthEventArgs args = (OAuthEventArgs)e;

            if (args.Succeeded == false || args.exception != null)
            {
                // A failed sign-in shows a message only when the sender is a YouTubeUpLoader;
                // otherwise it ends silently.
                if (sender.GetType().Equals(typeof(YouTubeUpLoader)))
                {
                    DisplayErrorMessage(Languages.ErrorMessageYoutubeOAuthFailed);
                }
                return ;
            }
            // The continuation opens windows, so it is queued onto the action's dispatcher.
            Dispatcher.InvokeAsync(
                delegate()
                {

                    // The transform must be started before the dialog appears, because
                    // ShowProgressDialog blocks in ShowDialog until ForceClose is called.
                    if (StartTransform(InputFilePaths, OutputFilePath, Gamma, this.CameraDirectionType, this.SNSSizeType))
                    {
                        ShowProgressDialog(Languages.ProgressDialogMessageTransforming);
                    };
                }
            );
        }


        /// <summary>
        /// Picks the output size and pano-field flag, then starts the shared transform
        /// asynchronously. Returns false, after showing an error, if ProcessFiles rejects the job.
        /// </summary>
        private bool StartTransform(string[] inFiles, string outFile, int gamma, CameraDirectionType direction, SNSSizeType size)
        {
            int outputSizeWidth = OutputSizeHDWidth;
            int outputSizeHeight = OutputSizeHDHeight;

            if(size == SNSSizeType.Size4K)
            {
                outputSizeWidth = OutputSize4KWidth;
                outputSizeHeight = OutputSize4KHeight;
            }

            // Downward gives 1 and Upward gives 0.
            int invertPanoField = (direction == CameraDirectionType.Downward) ? 1 : 0;

            this.SNSSizeType = size;

            _onCompleteMethod = new EquirectangularTransform2.OnCompleteMethod(OnEquirectangularTransform2Complete);

            EquirectangularTransform2.ErrorInfo errorInfo;
            // Both callbacks run later on the encoding thread. Progress drives the dialog;
            // completion leads to the upload.
            if (!EquirectangularTransform2.SharedInstance().ProcessFiles(this, inFiles, outFile, gamma, invertPanoField,
                                                                        outputSizeWidth, outputSizeHeight,
                                                                        OnEquirectangularTransform2Progress,
                                                                        OnEquirectangularTransform2Complete, out errorInfo))
            {
                // InvalidType is reported to the user as an input too large to upload. Every other
                // refusal gets the generic transform error.
                if (errorInfo == EquirectangularTransform2.ErrorInfo.InvalidType)
                {
                    DisplayErrorMessage(Languages.ErrorMessageCannotUploadLargeSize);
                }
                else
                {
                    DisplayErrorMessage(Languages.ErrorMessageTransformFailed);
                }
                return false;
            }

            return true;
        }

        public EquirectangularTransform2.OnCompleteMethod _onCompleteMethod;
        /// <summary>
        /// Queues the outcome onto the dispatcher. On success it starts the upload and reuses the
        /// open dialog for it; on failure or cancel it deletes temp files and closes the dialog.
        /// </summary>
        public void OnEquirectangularTransform2Complete(bool success)
        {
            // called in Encoding Thread

            Dispatcher.InvokeAsync(
                delegate()
                {
                    // After a user cancel the transform result is ignored, so no upload starts
                    // even if encoding managed to finish.
                    if (isCanceled)
                    {
                        this.DeleteTmpFiles();
                        CloseProgressDialog();
                        return;
                    }

                    

                    if (success)
                    {

                        // Shows the transform phase as complete before the dialog is reset to 0
                        // for the upload phase.
                        UpdateProgressDialog(100);

                        if (StartUpload(this.OutputFilePath, this.Title, this.Description, this.SNSPrivacyType))
                        {

                            // The same dialog stays open; only its message changes and its value
                            // resets to 0.
                            ResetProgressMessage(Languages.ProgressDialogMessageUploading);
                        }
                        else
                        {
                            DeleteTmpFiles();
                            CloseProgressDialog();
                            DisplayErrorMessage(Languages.ErrorMessageUploadFailed);
                        }
                    }
                    else
                    {
                        DeleteTmpFiles();
                        CloseProgressDialog();
                        string message = Languages.ErrorMessageTransformFailed;
                        DisplayErrorMessage(message);
                    }
                }
            );
        }

        /// <summary>
        /// Scales the fraction to a percentage and truncates it, so 0.427 shows as 42. The update
        /// is queued onto the dispatcher.
        /// </summary>
        public void OnEquirectangularTransform2Progress(float progress)
        {
            // called in Encoding Thread

            Dispatcher.InvokeAsync(
                delegate()
                {
                    UpdateProgressDialog((int)(100d * progress));
                }
            );
        }

        /// <summary>
        /// Injects the transform output into a new .mov, sets the upload parameters, subscribes to
        /// the upload events and starts the upload. Returns false if injection fails or the privacy
        /// value is not mapped.
        /// </summary>
        private bool StartUpload(string inFile, string title, string description, SNSPrivacyType privacy)
        {
            // The injected copy goes next to the input with "-injected" added to its name, so
            // C:\t\a.mp4 becomes C:\t\a-injected.mov.
            string injectedFile = Path.Combine(Path.GetDirectoryName(inFile), Path.GetFileNameWithoutExtension(inFile) + "-injected") + ".mov";

            if (uploader == null) return false;

            // for upload
            uploader.filePath = inFile;

            // filePath is set to the transform output for injection. It is switched to the
            // injected file further down, before the upload starts.
            if (uploader.injection(SNSUpLoader.StereoMode.Mono, injectedFile) == false)
            {
                return false;
            }

            SNSUpLoader.UploadPrams uploadprams;

            // set title
            uploadprams = new SNSUpLoader.UploadPrams();
            uploadprams.filePath = injectedFile;
            uploadprams.title = title;
            uploadprams.description = description;
            uploadprams.categoryId = "22";
            uploadprams.tags = new string[] { "tag1", "tag2" };

            // Each SNSPrivacyType has its own uploader state. Any unmapped value returns false
            // before any token or event subscription is made.
            switch (privacy)
            {
                case SNSPrivacyType.Public:
                    uploadprams.privacyState = SNSUpLoader.PrivacyState.Public;
                    break;
                case SNSPrivacyType.Private:
                    uploadprams.privacyState = SNSUpLoader.PrivacyState.Private;
                    break;
                case SNSPrivacyType.Unlisted:
                    uploadprams.privacyState = SNSUpLoader.PrivacyState.Unlisted;
                    break;
                case SNSPrivacyType.FriendsOfFriend:
                    uploadprams.privacyState = SNSUpLoader.PrivacyState.FriendOfFriend;
                    break;
                default:
                    return false;
            }

            // The token created here is the one the dialog's cancel handler cancels.
            cTokenSource = new CancellationTokenSource();

            uploader.filePath = injectedFile;
            // Handlers are attached to this run's uploader only, which Invoke creates fresh each
            // time.
            uploader.UploadCompleted += OnUploadCompleted;
            uploader.Uploading += OnUploading;
            uploader.UploadFailed += OnUploadFailed;

            // The upload runs on after this call returns. Progress, completion and failure come
            // back through the three events.
            uploader.upload(uploadprams, cTokenSource.Token);

            // The total size is read after the upload starts; until it is set, OnUploading reports
            // 0.
            FileInfo fileInfo = new FileInfo(injectedFile);
            UploadFileTotalSize = fileInfo.Length;

            return true;
        }

        /// <summary>
        /// Temp files are deleted on the event's own thread, before the dialog work is queued to
        /// the dispatcher.
        /// </summary>
        private void OnUploadCompleted(object sender, EventArgs e)
        {
            cTokenSource = null;

            // done delete temp file
            DeleteTmpFiles();

            Dispatcher.InvokeAsync(
                delegate()
                {
                    UpdateProgressDialog(100);

                    // last done
                    CloseProgressDialog();

                    DisplayInfoMessage(Languages.InfoMessageUploadCompleted);
                }
            );
        }

        /// <summary>
        /// Converts sent bytes to a percentage of the injected file's size; for example, 25,000,000
        /// of 100,000,000 bytes gives 25.
        /// </summary>
        private void OnUploading(object sender, EventArgs e)
        {
            UploadEventArgs args = (UploadEventArgs)e;

            int progress = 0;
            // A zero total means the size is not known yet; this check avoids a divide by zero.
            if (UploadFileTotalSize != 0)
            {
                progress = (int)(100d * args.sentBytes / UploadFileTotalSize);
            }

            Dispatcher.InvokeAsync(
                delegate()
                {
                    UpdateProgressDialog(progress);
                }
            );

        }

        /// <summary>
        /// Clears the token and temp files, then picks the message on the dispatcher according to
        /// the exception type.
        /// </summary>
        private void OnUploadFailed(object sender, EventArgs e)
        {
            cTokenSource = null;
            DeleteTmpFiles();

            UploadEventArgs args = (UploadEventArgs)e;

            Dispatcher.InvokeAsync(
                delegate()
                {
                    // A cancelled task is the result of the user's cancel, so the dialog closes
                    // with no error message.
                    if (args.exception is TaskCanceledException)
                    {
                        CloseProgressDialog();
                    }
                    else if (args.exception is GoogleApiException)
                    {
                        CloseProgressDialog();

                        string message = Languages.ErrorMessageUploadFailed;
                        // Looks through every error the API returned. If any reason matches
                        // youtubeSignupRequired, case ignored, the sign-up message replaces the
                        // generic one.
                        foreach (SingleError error in ((GoogleApiException)args.exception).Error.Errors)
                        {
                            if (error.Reason.Equals("youtubeSignupRequired", StringComparison.OrdinalIgnoreCase))
                            {
                                message = Languages.ErrorMessageYoutubeSignUpRequired;
                            }
                        }
                        DisplayErrorMessage(message);
                    }
                    else
                    {
                        CloseProgressDialog();
                        DisplayErrorMessage(Languages.ErrorMessageUploadFailed);
                    }
                }
            );
        }

        /// <summary>
        /// pDialog is assigned before ShowDialog, so callbacks queued on the dispatcher run in the
        /// modal loop and find it set. The call returns only when the dialog closes.
        /// </summary>
        private void ShowProgressDialog(string message)
        {
            Window window = Window.GetWindow(AssociatedObject);

            pDialog = new ProgressDialog
            {
                Minimum = 0,
                Maximum = 100,
                IsIndeterminate = false,
                IsCancelable = true,

                Owner = window,
                Message = message,
            };

            // Cancelling the dialog raises this event and runs OnProgressDialogCanceled.
            pDialog.ProgressDialogCanceled += OnProgressDialogCanceled;

            pDialog.ShowDialog();
        }

        /// <summary>
        /// Gives the open dialog a new message and starts it again from 0 for the next phase.
        /// </summary>
        private void ResetProgressMessage(string message)
        {
            if (pDialog != null)
            {
                pDialog.Message = message;
                pDialog.Value = 0;
            }
        }

        /// <summary>
        /// Expects ShowProgressDialog to have run; unlike the reset and close helpers, it has no
        /// null check on pDialog.
        /// </summary>
        private void UpdateProgressDialog(int progress)
        {
            pDialog.Value = progress;
        }

        private void CloseProgressDialog()
        {
            if (pDialog != null)
            {
                // ForceClose ends the modal loop, which makes the blocked ShowDialog call in
                // ShowProgressDialog return.
                pDialog.ForceClose();
            }
        }

        /// <summary>
        /// Handles cancel in both phases. The flag and the transform cancel stop encoding, and the
        /// token cancel stops an upload in progress.
        /// </summary>
        private void OnProgressDialogCanceled(object sender, EventArgs e)
        {
            isCanceled = true;

            EquirectangularTransform2.SharedInstance().Cancel();
            // This runs the completion path directly. Because isCanceled is already set, the
            // queued delegate only deletes temp files and closes the dialog.
            OnEquirectangularTransform2Complete(false);

            // Read once: the upload's worker thread may clear the field at any moment.
            cTokenSource?.Cancel();
        }

         private void DisplayErrorMessage(string message)
        {
            Window window = Window.GetWindow(AssociatedObject);
            MessageBox.Show(window, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }


        private void DisplayInfoMessage(string message)
        {
            Window window = Window.GetWindow(AssociatedObject);
            MessageBox.Show(window, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Deletes every file in the temp directory, including files from other sources. A file
        /// that cannot be deleted is skipped and the rest are still tried.
        /// </summary>
        private void DeleteTmpFiles()
        {
            DirectoryInfo di = new DirectoryInfo(FilePathUtil.GetTmpDirectoryPath());
            foreach (FileInfo fi in di.GetFiles())
            {
                try
                {
                    fi.Delete();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
