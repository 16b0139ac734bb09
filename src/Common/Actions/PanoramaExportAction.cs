/*
 * Exports the selected source videos as an equirectangular MP4. Invoke validates the message, then
 * asks for output size and camera direction in PanoramaExportWindow. It then queues the transform
 * of the sources into a temporary file and shows a modal, cancelable progress dialog. Progress and
 * completion callbacks are marshalled through Dispatcher.InvokeAsync. On success the user picks a
 * save path, MovieTagInjection produces the final file, and the temporary directory is emptied.
 * The instance fields carry one export's state across these callbacks and are reset at the start
 * of each Invoke.
 */
using GartaVia.Common.Messages;
using GartaVia.Models.Repository;
using GartaVia.Player;
using GartaVia.Properties;
using GartaVia.Utils;
using GartaVia.ViewModels;
using GartaVia.Views;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Threading;

namespace GartaVia.Common.Actions
{
    [ContentProperty("Message")]
    class PanoramaExportAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// These are output frame sizes in pixels: 1920x960 for HD and 3840x1920 for 4K, both in
        /// the 2:1 ratio of an equirectangular frame.
        /// </summary>
        private static int OutputSizeHDWidth = 1920;
        private static int OutputSizeHDHeight = 960;
        private static int OutputSize4KWidth = 3840;
        private static int OutputSize4KHeight = 1920;

        public PanoramaExportMessage Message
        {
            get { return (PanoramaExportMessage)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(PanoramaExportMessage), typeof(PanoramaExportAction), new PropertyMetadata());

        private ProgressDialog pDialog;
        private string[] InputFilePaths;
        private string OutputFilePath;
        private string ExportFilePath;
        private SNSSizeType SNSSizeType;
        private CameraDirectionType CameraDirectionType;
        private int Gamma = 0;
        /// <summary>
        /// Set by the cancel handler; the completion path checks it first so that a cancelled run
        /// only cleans up.
        /// </summary>
        private bool isCanceled = false;

        protected override void Invoke(object parameter)
        {
            var message = parameter as PanoramaExportMessage;
            if (Message != null)
            {
                message = Message;
            }
            if (message == null)
            {
                DisplayErrorMessage(Languages.ErrorMessageSourceFileNotSelected);
                return;
            }
            if (message.InputFilePaths == null || message.InputFilePaths.Count() == 0)
            {
                DisplayErrorMessage(Languages.ErrorMessageSourceFileNotSelected);
                return;
            }
            
            pDialog = null;
            InputFilePaths = null;
            OutputFilePath = null;
            SNSSizeType = SNSSizeType.SizeHD;
            CameraDirectionType = CameraDirectionType.Downward;
            isCanceled = false;

            InputFilePaths = message.InputFilePaths;
            Gamma = message.InputGamma;

            var owner = Window.GetWindow(AssociatedObject);
			PanoramaExportWindow window = new PanoramaExportWindow()
			{
				Owner = owner,
			};

            // Only an OK result from the settings window starts an export; otherwise no temporary
            // path is generated and nothing needs cleaning up.
            if (window.ShowDialog() == true)
            {
                var viewModel = (PanoramaExportWindowViewModel)window.DataContext;
                SNSSizeType = viewModel.SNSSizeType;
                CameraDirectionType = viewModel.CameraDirectionType;
                OutputFilePath = FilePathUtil.GetTmpFilePath();

                // This is queued on the dispatcher, and the progress dialog is shown only if the
                // transform started. The dialog's ShowDialog runs a nested message loop, so
                // progress and completion callbacks queued with InvokeAsync still run while it is
                // open.
                Dispatcher.InvokeAsync(() => 
                {
                    if (StartTransform(InputFilePaths, OutputFilePath, Gamma, CameraDirectionType, SNSSizeType))
                    {
                        ShowProgressDialog(Languages.ProcessingEncoderMessage);
                    }
                });
            }
        }

        private bool StartTransform(string[] inFiles, string outFile, int gamma, CameraDirectionType direction, SNSSizeType size)
        {
            int width = OutputSizeHDWidth;
            int height = OutputSizeHDHeight;
            if (size == SNSSizeType.Size4K)
            {
                width = OutputSize4KWidth;
                height = OutputSize4KHeight;
            }
            // Viewpoint flag for the transformer: 1 for a downward camera and 0 for any other
            // direction.
            int viewpoint = (direction == CameraDirectionType.Downward) ? 1 : 0;
            SNSSizeType = size;
            _onCompleteMethod = OnEquirectangularTransform2Complete;
            if (!EquirectangularTransform2.SharedInstance().ProcessFiles(this, inFiles, outFile, gamma, viewpoint, width, height, OnEquirectangularTransform2Progress, OnEquirectangularTransform2Complete, out var error))
            {
                string displayMessage;
                // InvalidType gets the cannot-export-large-size message; every other startup error
                // gets the generic transform-failed message.
                if (error == EquirectangularTransform2.ErrorInfo.InvalidType)
                {
                    displayMessage = Languages.ErrorMessageCannotExportLargeSize;
                }
                else
                {
                    displayMessage = Languages.ErrorMessageTransformFailed;
                }
                DisplayErrorMessage(displayMessage);
                return false;
            }
            return true;
        }

        public EquirectangularTransform2.OnCompleteMethod _onCompleteMethod;

        /// <summary>
        /// This is reached from the transformer's callback and also directly from
        /// OnProgressDialogCanceled. Both paths marshal their work onto the dispatcher before
        /// touching the dialog or the files.
        /// </summary>
        public void OnEquirectangularTransform2Complete(bool success)
        {
            Dispatcher.InvokeAsync(() => 
            {
                if (isCanceled)
                {
                    DeleteTmpFiles();
                    CloseProgressDialog();
                    return;
                }
                if (success)
                {
                    UpdateProgressDialog(100);
                    CloseProgressDialog();
                    if (ShowFileSaveDialog())
                    {
                        var injector = new MovieTagInjection()
                        {
                            filePath = OutputFilePath
                        };
                        // Injection receives the temporary file as filePath and the chosen save
                        // path as its target. Only a true result shows the completion message and
                        // opens Explorer with the exported file selected.
                        if (injector.Injection(MovieTagInjection.StereoMode.Mono, ExportFilePath))
                        {
							DisplayInfoMessage(Languages.ScreenCaptureCompleted);
							Process.Start("explorer.exe", @"/select," + ExportFilePath);
						}
                    }
                    // The temporary directory is emptied whether or not the user saved, so
                    // declining the save dialog discards the export.
                    DeleteTmpFiles();
                }
                else
                {
                    DeleteTmpFiles();
                    CloseProgressDialog();
                    DisplayErrorMessage(Languages.ErrorMessageTransformFailed);
                }
            });
        }

        public void OnEquirectangularTransform2Progress(float progress)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // progress is treated as a fraction: 0.374 becomes 37.4 and is truncated to 37.
                UpdateProgressDialog((int)(progress * 100d));
            });
        }

        private void ShowProgressDialog(string message)
        {
            var owner = Window.GetWindow(AssociatedObject);
            pDialog = new ProgressDialog()
            {
                Minimum = 0,
                Maximum = 100,
                IsIndeterminate = false,
                IsCancelable = true,
                Owner = owner,
                Message = message
            };
            pDialog.ProgressDialogCanceled += OnProgressDialogCanceled;
            // This call is modal and does not return until CloseProgressDialog force-closes the
            // dialog.
            pDialog.ShowDialog();
        }

        private void ResetProgressMessage(string message)
        {
            if (pDialog != null)
            {
                pDialog.Message = message;
                pDialog.Value = 0;
            }
        }

        private void UpdateProgressDialog(int progress)
        {
            pDialog.Value = progress;
        }

        /// <summary>
        /// pDialog is not cleared here, so it keeps pointing at the closed dialog until the next
        /// Invoke resets it.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (pDialog != null)
            {
                pDialog.ForceClose();
            }
        }

        /// <summary>
        /// Sets the flag, stops the transformer, and runs the completion path directly. The dialog
        /// is closed and the temporary files removed without waiting for the transformer's own
        /// callback.
        /// </summary>
        private void OnProgressDialogCanceled(object sender, System.EventArgs e)
        {
            isCanceled = true;
            EquirectangularTransform2.SharedInstance().Cancel();
            OnEquirectangularTransform2Complete(false);
        }

        private bool ShowFileSaveDialog()
        {
			var picker = new SaveFileDialog()
            {
				Title = Languages.ScreenCaptureSaveDialogMessage,
                FileName = "",
				DefaultExt = "mp4",
                Filter = "Video Files(.mp4) | *.mp4"
            };
            bool? result = picker.ShowDialog();
			ExportFilePath = (result == true) ? picker.FileName : null;
			return (result == true && ExportFilePath != null);
        }

        private void DisplayErrorMessage(string message)
        {
            MessageBox.Show(Window.GetWindow(AssociatedObject), message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }

		private void DisplayInfoMessage(string message)
		{
			MessageBox.Show(Window.GetWindow(AssociatedObject), message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		/// <summary>
		/// Deletes every file in the shared temporary directory, not just this export's output.
		/// Files that cannot be deleted are skipped silently.
		/// </summary>
		private void DeleteTmpFiles()
        {
            DirectoryInfo directory = new DirectoryInfo(FilePathUtil.GetTmpDirectoryPath());
            foreach (var file in directory.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                }
            }
        }
	}
}
