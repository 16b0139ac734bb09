/*
 * Hosts the shared DActionPlayer's native window inside WindowHostElement and connects it to a
 * PlayerUserControlViewModel and the application settings. CreatePlayerInstance must run before
 * file opening works: until Player is set, a DataContext change only detaches the old view model.
 * With a player, each new DataContext resets it, opens the view model's file and subscribes to
 * recording changes. Closing the parent window finalizes the player and removes the settings
 * subscription. Full-screen mode moves the native window to another window and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.IO;
using GartaVia.Player;
using GartaVia.Properties;
using QuickConverter;
using GartaVia.Common;
using GartaVia.ViewModels.UserControls;
using System.Configuration;
using FileType = GartaVia.Player.FileType;

namespace GartaVia.Views.UserControls
{
    /// <summary>
    /// PlayerUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PlayerUserControl : UserControl
    {
        /// <summary>
        /// Set from a shared instance on first creation and cleared when the parent window closes;
        /// handlers below assume it is not null, except the settings handler.
        /// </summary>
        private DActionPlayer Player;

        private Thumb _thumb;

        /// <summary>
        /// constructor
        /// </summary>
		public PlayerUserControl()
        {
            // Registered before InitializeComponent, which parses the XAML and with it any
            // QuickConverter expressions that refer to these types.
            EquationTokenizer.AddNamespace(typeof(object));
            EquationTokenizer.AddNamespace(typeof(Visibility));

            InitializeComponent();

            // Subscribed to a static settings event; removed when the parent window closes, so the
            // settings object does not keep this control alive.
            Settings.Default.SettingChanging += this.PropertySettingChanged;
        }

        private Window ParentWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }

        /// <summary>
        /// Loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ParentWindow is null if the control is not inside a Window, and this line would then
            // throw.
            this.ParentWindow.Closing += this.ParentWindow_Closing;

            this.GetThumb(SeekBar);
        }

        /// <summary>
        /// create player instance
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public bool CreatePlayerInstance(PropertyChangedEventHandler handler)
        {
            // Only the first call creates the player; later calls return false and leave the
            // handler unattached.
            if (this.Player != null)
            {
                return false;
            }

            double width = this.WindowHostElement.Width;
            double height = this.WindowHostElement.Height;

            // The rectangle combines the parent window's position with the host element's size,
            // truncated to whole pixels.
            System.Windows.Int32Rect rect = new System.Windows.Int32Rect((int)this.ParentWindow.Left, (int)this.ParentWindow.Top, (int)width, (int)height);

            this.Player = DActionPlayer.SharedInstance();
            // The decoder comes from the stored DecoderSetting value; later changes reach the
            // player through PropertySettingChanged.
            bool result = this.Player.initialize(this.ParentWindow, this.WindowHostElement, rect, (DecoderSettingType)Settings.Default.DecoderSetting);
            if (result)
            {
                // The handler and the display formats are applied only when initialize succeeds,
                // and the format settings are not forwarded again afterwards.
                if (handler != null)
                {
                    this.Player.PropertyChanged += handler;
                }

                this.Player.UpdateDisplayDateFormatSettings((DisplayDateFormatType)Settings.Default.DisplayDateFormatType);
                this.Player.UpdateDisplaySpeedFormatSettings((DisplaySpeedFormatType)Settings.Default.DisplaySpeedFormatType);

                this.SetPlayerWindow();
            }

            return result;
        }

        public void SetPlayerWindow()
        {
            if (this.Player != null)
            {
                // A WPF element can have only one parent, which is why FullScreenButton_Click
                // clears Child before another window takes the player.
                this.WindowHostElement.Child = this.Player._classWin32;
            }
        }

        /// <summary>
        /// ParentWindow_Closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentWindow_Closing(object sender, CancelEventArgs e)
        {
            // Skipped when an earlier Closing handler cancelled the close. Player is set to null
            // afterwards, so later DataContext changes return early and the settings handler does
            // nothing.
            if (!e.Cancel)
            {
                this.Player.finalize();
                this.Player = null;
                Settings.Default.SettingChanging -= this.PropertySettingChanged;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldVm = e.OldValue as PlayerUserControlViewModel;
            if (oldVm != null)
            {
                oldVm.PropertyChanged -= this.Vm_PropertyChanged;
            }

            // Without a player the new view model is not subscribed, so its IsRecording changes
            // are not seen.
            if (this.Player == null)
            {
                return;
            }

            // The player is reset on every change, even when the new DataContext is not a view
            // model or has no file.
            this.Player.reset();

            var vm = this.DataContext as PlayerUserControlViewModel;
            if (vm == null)
            {
                return;
            }

            var fileData = vm.FileData;

            // A missing path or file blanks the screen and returns before vm.Player is set and
            // before subscribing.
            if (string.IsNullOrEmpty(fileData?.FilePath) || !File.Exists(fileData?.FilePath))
            {
                this.Player.clearScreen();
                return;
            }

            vm.Player = this.Player;
            // Maps the stored file type number to the player's type; anything other than movie or
            // picture opens as Unknown.
            var fileType = FileType.Unknown;
            if (fileData.FileType == (int)Common.FileType.MOVIE)
            {
                fileType = FileType.Movie;
            }
            else if (fileData.FileType == (int)Common.FileType.PICTURE)
            {
                fileType = FileType.Photo;
            }

            var result = this.Player.setFile(fileData.FilePath, fileType);
            // Open errors are reported in a message box, but the method still goes on to set Gamma
            // and subscribe.
            if (result == DActionPlayer.OpenResultCode.InProcessRecording)
            {
                this.ShowErrorMessage("録画中のため処理できません。");
            }
            else if (result != DActionPlayer.OpenResultCode.NoError)
            {
                this.ShowErrorMessage(Languages.ErrorUnexpectedMessage);
            }

            // Gamma is reset for each newly opened file. The handler is removed from the previous
            // view model above, so each view model holds it once.
            vm.Gamma = 10;
            vm.PropertyChanged += this.Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsRecording":
                    OnRecordingChanged(sender);
                    break;

                default:
                    break;
            }
        }

        private void PropertySettingChanged(object sender, SettingChangingEventArgs args)
        {
            // SettingChanging is raised before the new value is stored, so NewValue is passed on
            // rather than the value in Settings.Default. Player is null before creation and after
            // close.
            if (args.SettingName != "DecoderSetting") return;

            this.Player?.changeDecoderSetting((DecoderSettingType)args.NewValue);
        }

        private void Thumb_DragStarted(object sender, RoutedEventArgs e)
        {
            // vm.Player is set only once a file has been opened in the DataContext handler; both
            // drag handlers expect it.
            var vm = this.DataContext as PlayerUserControlViewModel;
            vm.Player.setScrub(true);
        }

        private void Thumb_DragCompleted(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PlayerUserControlViewModel;
            vm.Player.setScrub(false);
        }

        private void ShowErrorMessage(string message)
        {
            MessageBox.Show(Window.GetWindow(this), message, String.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // The native window is released from this host so the full-screen window can take it;
            // SetPlayerWindow puts it back when that window closes.
            this.WindowHostElement.Child = null;

            var fullScreenPlayerWindow = new FullScreenPlayerWindow(this.Player);
            fullScreenPlayerWindow.DataContext = this.DataContext;
            fullScreenPlayerWindow.Owner = Window.GetWindow(this);

            fullScreenPlayerWindow.Show();

            fullScreenPlayerWindow.Closed += this.FullScreenWindowClosed;
        }

        private void FullScreenWindowClosed(object sender, EventArgs args)
        {
            this.SetPlayerWindow();
        }

        private void OnRecordingChanged(object sender)
        {
            // Status is read from the player, not from the notifying view model; both encoding and
            // recording count as recording.
            var status = this.Player.screenRecordingStatus;
            bool IsRecording = status == DActionPlayer.ScreenRecordingStatus.InProgressEncoding || status == DActionPlayer.ScreenRecordingStatus.InProgressRecording;

            UpdateSeekbarThumbOpacity(IsRecording);
        }

        private void UpdateSeekbarThumbOpacity(bool isRecording)
        {
            // The resource is replaced only when it currently holds a double: 1.00 while
            // recording, 0.75 otherwise.
            var opacity = Resources["ThumbOpacity"];
            if (opacity is double)
            {
                Resources["ThumbOpacity"] = isRecording ? 1.00 : 0.75;
            }
        }

        private bool GetThumb(DependencyObject targetElement)
        {
            int count = VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(targetElement, i);

                if(child is Thumb)
                {
                    this._thumb = child as Thumb;
                    return true;
                }
                else
                {
                    if(GetThumb(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
