/*
 * Defines the player interface the rest of the app uses: abstract properties and commands for
 * playback, zoom, flip, gamma, speed, screen recording, screenshots and encoder creation, plus the
 * status enums those operations report. The concrete behaviour is in DActionPlayerImpl.
 * SharedInstance creates it lazily as one process-wide player, and CreateInstance creates
 * independent ones. Property changes reach bound UI through INotifyPropertyChanged via
 * NotifyPropertyChanged. restoreRenderSettings is called by the equirectangular encoder after an
 * export ends or is cancelled.
 */
using GartaVia.Models.DataBase;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace GartaVia.Player
{
    public abstract class DActionPlayer : INotifyPropertyChanged
    {
        /// <summary>
        /// Returned by setFile. The numeric values are set explicitly, so reordering the members
        /// does not change them.
        /// </summary>
        public enum OpenResultCode
        {
            NoError = 0,
            CannotRead = 1,
            InProcessRecording = 2,
            InternalError = 3
        }
        public enum ScreenRecordingStatus
        {
            NoOperation,
            InProgressRecording,
            InProgressEncoding,
            Succeeded,
            Failed,
            Canceled
        }

        // encoder

        public enum EncoderNotice
        {
            IncapableEncode4K
        };
        /// <summary>
        /// Passed to startRecording so the implementation can report an EncoderNotice such as
        /// IncapableEncode4K.
        /// </summary>
        public delegate void ShowNotificationCallback(EncoderNotice notice);


        public enum ScreenshotStatus
        {
            NoOperation,
            InProgress,
            Succeeded,
            Failed
        }

        /// <summary>
        /// Supplies a player's playlist. The player passes itself to GetPlaylistFilepaths, and the
        /// other two members look up file data and a display title by index.
        /// </summary>
        public interface PlaylistSource
        {
            string[] GetPlaylistFilepaths(DActionPlayer player);
            FileData GetFileDataAtIndex(int index);
            string DisplayTitleAtIndex(int index);
        }

        public ClassWin32 _classWin32;
        public abstract IntPtr glWindowHandle { get; }
        public abstract IntPtr playerHandle { get; }
        public abstract PlayerStatus playerStatus { get; protected set; }
        public abstract string currentFilePath { get; }
        public abstract float currentPlaySpeed { get; protected set; }
        public abstract bool isPlaying { get; }
        public abstract Int64 currentPosition { get; protected set; }
        public abstract Int64 currentPositionInSegment { get; }
        public abstract bool flipMode { get; protected set; }
        public abstract MappingTableType tableType { get; set; }
        public abstract bool canZoomIn { get; protected set; }
        public abstract bool canZoomOut { get; protected set; }
        public abstract int wheelEvent { get; protected set; }
        public abstract uint error { get; protected set; }
        public abstract ScreenRecordingStatus screenRecordingStatus { get; protected set; }
        public abstract string screenRecordingFilePath { get; }

        public abstract float encodingProgress { get; protected set; }

        public abstract ScreenshotStatus screenshotStatus { get; protected set; }
        public abstract string screenshotFilePath { get; }
        public abstract PlaylistSource dataSource { set; }
        public abstract FileType currentFileType { get; }
        public abstract bool timeLabelEnabled { get; }
        public abstract bool speedLabelEnabled { get; }
        public abstract bool titleLabelEnabled { get; }
 

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so a setter can
        /// call this with no argument. Nothing is raised when there are no subscribers.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static DActionPlayer _sharedInstance;
        /// <summary>
        /// Creates a DActionPlayerImpl on the first call and returns that same object on every
        /// later call. EquirectangularTransform2 takes its encoder from this instance.
        /// </summary>
        public static DActionPlayer SharedInstance()
        {
            if (_sharedInstance == null)
            {
                _sharedInstance = new DActionPlayerImpl();
            }
            return _sharedInstance;
        }

        /// <summary>
        /// Returns a new player on every call, separate from the shared instance and its state.
        /// </summary>
        public static DActionPlayer CreateInstance()
        {
            return new DActionPlayerImpl();
        }

        public abstract void zoomIn();
        public abstract void zoomOut();
        public abstract void setFlip(bool flipOn);
        public abstract void toggleFlip();
        public abstract void setGamma(int gamma);
        public abstract void changeSpeedForward();
        public abstract void changeSpeedReverse();
        public abstract void play();
        public abstract void pause();
        public abstract void reset();
        public abstract void clearScreen();
        public abstract void seek(long hnsTime);
        public abstract void seekEnd();
        public abstract void setScrub(bool bScrub);
        public abstract void changeDecoderSetting(DecoderSettingType setting);
        public abstract void updateRenderSettings(bool drawTitle, bool drawSpeed, bool drawTime, string title);
        /// <summary>
        /// DActionEqrectEncoder calls this when an export reports a final status and when an export
        /// is cancelled.
        /// </summary>
        public abstract void restoreRenderSettings();

        // Setting
        public abstract void UpdateDisplayDateFormatSettings(DisplayDateFormatType type);
        public abstract void UpdateDisplaySpeedFormatSettings(DisplaySpeedFormatType type);

        // Record Screen
        public abstract bool startRecording(ShowNotificationCallback callback);
        public abstract void stopRecording();
        public abstract void cancelRecording();

        // Screenshot
        public abstract bool takeScreenshot(bool drawTitle, bool drawTime, bool drawSpeed);

        /// <summary>
        /// Receives the window and decorator that host the GL output, plus its initial rectangle.
        /// setGLWindowRect changes that rectangle later.
        /// </summary>
        public abstract bool initialize(Window parentWindow, Decorator targetElement, Int32Rect glWindowRect, DecoderSettingType decoderSetting);
        public abstract void finalize();
        public abstract OpenResultCode setFile(string filePath, FileType fileType);
        public abstract void setGLWindowRect(Int32Rect glWindowRect);

        /// <summary>
        /// Returns an encoder bound to this player. EquirectangularTransform2 creates a new one for
        /// each ProcessFiles call.
        /// </summary>
        public abstract DActionEncoder CreateEquirectangularEncoder();

    }
}
