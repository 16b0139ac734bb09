/*
 * Wraps a native player handle from PlayerNative and exposes playback, zoom, flip, scrub,
 * screenshot and screen recording as overridable commands and properties that raise change
 * notifications. The constructor creates the native player, and initialize must succeed before
 * rendering or callbacks work. Initialize keeps the callback delegates in fields, registers them
 * with the native side, creates the render window inside the parent window, hosts it in a WPF
 * Decorator and hooks its window messages. Most native callbacks post their work onto the target
 * element's dispatcher with BeginInvoke before touching properties. Times cross the native
 * boundary in 100-nanosecond units and are stored here in milliseconds, so they are scaled by
 * 10000. The playlist data source must be set before setFile, render settings, screenshots,
 * recording and file-info callbacks, because all of these read file data from it by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GartaVia.Player
{
    /// <summary>
    /// Concrete player that forwards calls to the native player through PlayerNative and turns
    /// native callbacks back into property notifications.
    /// </summary>
    public class DActionPlayerImpl : DActionPlayer
    {
        /// <summary>
        /// Set only at the end of a successful initialize, and checked there so that a second call
        /// returns false.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// The Decorator passed to initialize; callbacks use its Dispatcher to reach the UI thread,
        /// so it must be set before any callback fires.
        /// </summary>
        private System.Windows.Threading.DispatcherObject _targetElement;
        /// <summary>
        /// Native player created in the constructor; finalize resets it to zero, and the finalizer,
        /// initialize, changeDecoderSetting and resizeGLWindow check it against zero.
        /// </summary>
        private IntPtr _playerPtr = IntPtr.Zero;
        private IntPtr _parentWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Native render window returned by DActionPlayerInitialize; setGLWindowRect moves it and
        /// CursorPositionInside hit-tests against it.
        /// </summary>
        private IntPtr _glWindowHandle = IntPtr.Zero;

        // Player state variables

        private PlayerNative.DActionCallbackNotifyStatus _callbackNotifyStatus;
        /// <summary>
        /// These delegate fields, including the one above, keep every callback reachable from
        /// managed code while native code holds function pointers to them, so the garbage collector
        /// cannot collect them during playback.
        /// </summary>
        private PlayerNative.DActionCallbackProgress _callbackProgress;
        private PlayerNative.DActionCallbackNotifyRate _callbackNotifyRate;
        private PlayerNative.DActionCallbackNotifyFileChange _callbackNotifyFileChange;
        private PlayerNative.DActionCallbackContinuePlaylist _callbackContinuePlaylist;
        private PlayerNative.DActionCallbackNotifyError _callbackNotifyError;
        private PlayerNative.DActionCallbackGetFileInfo _callbackGetFileInfo;
        private PlayerNative.DActionCallbackRecordingStatus _callbackRecordingStatus;
        private PlayerNative.DActionCallbackRecordingEncoderProgress _callbackRecordingEncoderProgress;
        private PlayerNative.DActionCallbackScreenshotCompleted _callbackScreenshotCompleted;
        /// <summary>
        /// Last client coordinates seen during a drag; OnMouseMove subtracts them from the new
        /// position to get the drag delta.
        /// </summary>
        private int _mousePosX = 0;
        private int _mousePosY = 0;
        /// <summary>
        /// True between a left-button press and the next button release or mouse-leave; mouse moves
        /// are ignored while false.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Start of the current playlist file within the whole playlist, in milliseconds, set from
        /// NotifyFileChangeCallback.
        /// </summary>
        private Int64 _msSegmentOffset;
        /// <summary>
        /// Filled from capability bit flags in initialize; startRecording reads canEncode4K to
        /// choose the encoder resolution.
        /// </summary>
        private EncoderCapability _encoderCapability;
        /// <summary>
        /// Remembered decoder resolution, pushed to the native player in initialize and in
        /// changeDecoderSetting.
        /// </summary>
        private DecoderSettingType _decoderSetting = DecoderSettingType.DecoderSetting720;
        /// <summary>
        /// Static, so it is shared by all instances; when true, wheel turns outside the render
        /// window are reported through wheelEvent.
        /// </summary>
        private static bool _raiseWheelEvent = true;
        /// <summary>
        /// Last seek target in 100-ns units, written by seek and by setScrub(true) and passed to
        /// DActionPlayerEnableScrub.
        /// </summary>
        private Int64 _hnsSeekPosition;

        // Properties

        private PlaylistSource _dataSource;
        /// <summary>
        /// Stays null until the first file-change callback; changeDecoderSetting skips the native
        /// call while it is null.
        /// </summary>
        private string _currentFilePath = null;
        private FileType _currentFileType = FileType.Unknown;
        /// <summary>
        /// Playback rate, where 1.0 is normal speed; reset sets it back to 1.0 and
        /// NotifyRateCallback updates it.
        /// </summary>
        private float _currentPlaySpeed = 1.0f;
        /// <summary>
        /// Playback position in milliseconds across the whole playlist, set from ProgressCallback
        /// and reset.
        /// </summary>
        private Int64 _msCurrentPosition;
        private bool _isFlip;
        /// <summary>
        /// The integer value of this enum is both the native mapping mode and the index into
        /// _zoomLevels.
        /// </summary>
        private MappingTableType _tableType;
        private bool _canZoomIn;
        private bool _canZoomOut;
        /// <summary>
        /// Four entries indexed by the table type's integer value, so valid indices run from 0 to
        /// 3.
        /// </summary>
        private float[] _zoomLevels = new float[] { 1.0f, 1.0f, 1.0f, 5.0f };
        /// <summary>
        /// +1 or -1 according to the direction of a wheel turn outside the render window.
        /// </summary>
        private int _wheelEvent;
        private ScreenRecordingStatus _screenRecordingStatus;
        private string _screenRecordingFilePath;
        private ScreenshotStatus _screenshotStatus;
        private string _screenshotFilePath;
        /// <summary>
        /// Encoder progress as reported by the native recording encoder.
        /// </summary>
        private float _encodingProgress;

        // Overlay settings
        private bool _timeLabelEnabled = true;
        /// <summary>
        /// These three overlay flags are written by updateRenderSettings and read again by
        /// restoreRenderSettings and startRecording.
        /// </summary>
        private bool _speedLabelEnabled = true;
        private bool _titleLabelEnabled = true;

        // Error codes
        private uint _playerError;

        public override IntPtr glWindowHandle
        {
            get { return IntPtr.Zero; }
        }

        /// <summary>
        /// Exposes the native handle, for example to CreateEquirectangularEncoder.
        /// </summary>
        public override IntPtr playerHandle
        {
            get { return _playerPtr; }
        }

        /// <summary>
        /// Win32 message ids that ControlMsgFilter handles on the render window.
        /// </summary>
        internal const int WM_SIZE = 5;      // We need this for resizing
        internal const int WM_MOUSEMOVE = 512;
        internal const int WM_LBUTTONDOWN = 513;
        internal const int WM_LBUTTONUP = 514;
        internal const int WM_MOUSELEAVE = 675;  // No need to import all, we only need these!
        internal const int WM_MOUSEWHEEL = 522;

        /// <summary>
        /// Allocates the native player only; no window or callbacks exist until initialize runs.
        /// </summary>
        public DActionPlayerImpl()
            : base()
        {
            _playerPtr = PlayerNative.DActionPlayerCreate();
        }

        /// <summary>
        /// Deletes the native player only if the handle is still set; after finalize has zeroed it,
        /// this skips the delete.
        /// </summary>
        ~DActionPlayerImpl()
        {
            if (_playerPtr != IntPtr.Zero)
                PlayerNative.DActionPlayerDelete(_playerPtr);
        }

        #region Properties

        /// <summary>
        /// Write-only; setFile returns InternalError while it is null, and the render-setting,
        /// screenshot, recording and file-info paths read from it.
        /// </summary>
        public override PlaylistSource dataSource
        {
            set { _dataSource = value; }
        }

        private PlayerStatus _playerStatus;

        /// <summary>
        /// Written from UpdatePlayerStatusInternal, which also raises isPlaying, because that value
        /// is derived from this status.
        /// </summary>
        public override PlayerStatus playerStatus
        {
            get { return _playerStatus; }
            protected set
            {
                _playerStatus = value;
                NotifyPropertyChanged("playerStatus");
            }
        }

        public override string currentFilePath
        {
            get { return _currentFilePath; }
        }

        public override FileType currentFileType
        {
            get { return _currentFileType; }
        }

        /// <summary>
        /// Set by NotifyRateCallback and reset; the setter raises the notification even when the
        /// value does not change.
        /// </summary>
        public override float currentPlaySpeed
        {
            get { return _currentPlaySpeed; }
            protected set
            {
                _currentPlaySpeed = value;
                NotifyPropertyChanged("currentPlaySpeed");
            }
        }

        /// <summary>
        /// Get a value indicating whether the player is playing or not (read-only)
        /// </summary>
        public override bool isPlaying
        {
            get { return _playerStatus == PlayerStatus.Started; }
        }

        public override Int64 currentPosition
        {
            get { return _msCurrentPosition; }
            protected set
            {
                _msCurrentPosition = value;
                NotifyPropertyChanged("currentPosition");
            }
        }

        /// <summary>
        /// Position within the current file; for example, a position of 75000 ms with a segment
        /// offset of 60000 ms gives 15000 ms.
        /// </summary>
        public override Int64 currentPositionInSegment
        {
            get { return _msCurrentPosition - _msSegmentOffset; }  // unit: millisecond
        }

        /// <summary>
        /// Set by setFlip after the native call, so it follows the last value that was sent.
        /// </summary>
        public override bool flipMode
        {
            get { return _isFlip; }
            protected set
            {
                _isFlip = value;
                NotifyPropertyChanged("flipMode");
            }
        }

        /// <summary>
        /// Acts only on a real change: it pushes the new mode to the native renderer, notifies, and
        /// then rereads the zoom limits, which depend on the mode.
        /// </summary>
        public override MappingTableType tableType
        {
            get
            {
                return _tableType;
            }
            set
            {
                if (_tableType != value)
                {
                    _tableType = value;

                    // Change rendering method
                    PlayerNative.DActionPlayerSetTableMode(_playerPtr, (int)_tableType);
                    NotifyPropertyChanged("tableType");
  
                    // Modify Zoom Status according to the table type
                    UpdateZoomStatus();
                }
            }
        }

        /// <summary>
        /// Mirrors the native zoom limits that UpdateZoomStatus reads.
        /// </summary>
        public override bool canZoomIn
        {
            get
            {
                return _canZoomIn;
            }
            protected set
            {
                _canZoomIn = value;
                NotifyPropertyChanged("canZoomIn");
            }
        }

        public override bool canZoomOut
        {
            get
            {
                return _canZoomOut;
            }
            protected set
            {
                _canZoomOut = value;
                NotifyPropertyChanged("canZoomOut");
            }
        }

        /// <summary>
        /// Raised under the name "Player.WheelEvent", so listeners match that string; the setter
        /// does not compare values, so repeated turns in the same direction still notify.
        /// </summary>
        public override int wheelEvent
        {
            get { return _wheelEvent; }
            protected set
            {
                _wheelEvent = value;
                NotifyPropertyChanged("Player.WheelEvent");
            }
        }

        /// <summary>
        /// Raises both "isRecording" and "Player.ScreenRecordingStatus" on every set.
        /// </summary>
        public override ScreenRecordingStatus screenRecordingStatus
        {
            get { return _screenRecordingStatus; }
            protected set
            {
                _screenRecordingStatus = value;
                NotifyPropertyChanged("isRecording");
                NotifyPropertyChanged("Player.ScreenRecordingStatus");
            }
        }

        public override string screenRecordingFilePath
        {
            get { return _screenRecordingFilePath; }
        }

        /// <summary>
        /// True during both the capture and the encoding phases; speed changes, reset, seek and
        /// setFile refuse to act while it holds.
        /// </summary>
        private bool isScreenRecordingInProgress
        {
            get
            {
                return _screenRecordingStatus == ScreenRecordingStatus.InProgressEncoding ||
                    _screenRecordingStatus == ScreenRecordingStatus.InProgressRecording;
            }
        }

        /// <summary>
        /// InProgress from takeScreenshot until ScreenshotCompletedCallback reports the outcome and
        /// returns it to NoOperation.
        /// </summary>
        public override ScreenshotStatus screenshotStatus
        {
            get { return _screenshotStatus; }
            protected set
            {
                _screenshotStatus = value;
                NotifyPropertyChanged("Player.ScreenshotStatus");
            }
        }

        public override string screenshotFilePath
        {
            get { return _screenshotFilePath; }
        }

        /// <summary>
        /// Raised as "Player.EncodingProgress" from RecordingEncoderProgressCallback.
        /// </summary>
        public override float encodingProgress
        {
            get { return _encodingProgress; }
            protected set
            {
                _encodingProgress = value;
                NotifyPropertyChanged("Player.EncodingProgress");
            }
        }

        /// <summary>
        /// Native error code posted to the UI thread by NotifyErrorCallback.
        /// </summary>
        public override uint error
        {
            get { return _playerError; }
            protected set
            {
                _playerError = value;
                NotifyPropertyChanged("error");
            }
        }

        /// <summary>
        /// Overlay flags as last set by updateRenderSettings; all start true.
        /// </summary>
        public override bool timeLabelEnabled { get { return _timeLabelEnabled; } }

        public override bool speedLabelEnabled { get { return _speedLabelEnabled; } }

        public override bool titleLabelEnabled { get { return _titleLabelEnabled; } }

        #endregion

        /// <summary>
        /// Zoom into the window.
        /// </summary>
        public override void zoomIn()
        {
            // Zooms the native view for the current mapping mode, then rereads whether further
            // zoom in or out is possible.
            PlayerNative.DActionPlayerZoom(_playerPtr, (int)_tableType, true);
            UpdateZoomStatus();
            _zoomLevels[(int)_tableType]++;
        }

        /// <summary>
        /// Zoom out the window.
        /// </summary>
        public override void zoomOut()
        {
            // Same flow as zoomIn, but with the zoom direction set to false.
            PlayerNative.DActionPlayerZoom(_playerPtr, (int)_tableType, false);
            UpdateZoomStatus();
            _zoomLevels[(int)_tableType]--;
        }

        /// <summary>
        /// Mirrow the video contents
        /// </summary>
        public override void setFlip(bool flipOn)
        {
            // The native flip is applied first, and the flipMode property then notifies listeners
            // of the new state.
            PlayerNative.DActionPlayerSetFlipMode(_playerPtr, flipOn);
            flipMode = flipOn;
        }

        /// <summary>
        /// Toggle mirroring of the video
        /// </summary>
        public override void toggleFlip()
        {
            // Reads the cached flipMode, so it toggles relative to the last value passed to
            // setFlip.
            setFlip(!flipMode);
        }

        /// <summary>
        /// Set the gamma value of the player.
        /// </summary>
        public override void setGamma(int gamma)
        {
            // Logs the value to the console and passes it unchanged to the native player.
            Console.WriteLine("setGamma: " + gamma);
            PlayerNative.DActionPlayerGamma(_playerPtr, gamma);
        }

        /// <summary>
        /// Plays the media forward faster.
        /// </summary>
        public override void changeSpeedForward()
        {
            // Rate changes are refused while a recording is being captured or encoded.
            if (isScreenRecordingInProgress)
            {
                return;
            }

            // No rate is set here; the resulting rate arrives later through NotifyRateCallback.
            PlayerNative.DActionPlayerFastForward(_playerPtr);
        }

        /// <summary>
        /// Plays the media backward.
        /// </summary>
        public override void changeSpeedReverse()
        {
            if (isScreenRecordingInProgress)
            {
                return;
            }

            // As with fast forward, the new rate is reported back through NotifyRateCallback.
            PlayerNative.DActionPlayerRewind(_playerPtr);
        }

        /// <summary>
        /// This function plays the media content.
        /// </summary>
        public override void play()
        {
            // Status changes from play and pause arrive asynchronously through
            // NotifyStatusCallback, so isPlaying changes only after that dispatch.
            PlayerNative.DActionPlayerPlay(_playerPtr);
        }

        /// <summary>
        /// Pause the player.
        /// </summary>
        public override void pause()
        {
            PlayerNative.DActionPlayerPause(_playerPtr);
        }

        /// <summary>
        /// Advances the reported position by 100 ms per tick, raising currentPosition's
        /// notification.
        /// </summary>
        private void MTimer_Tick(object sender, EventArgs e)
        {
            currentPosition += 100;
        }

        /// <summary>
        /// Stop the playback and draw a black screen.
        /// </summary>
        public override void reset()
        {
            // Stopping is refused while a recording is being captured or encoded.
            if (isScreenRecordingInProgress)
            {
                return;
            }

            // The native player is stopped, then speed and position are reset locally at once
            // instead of waiting for callbacks, and the zoom limits are reread.
            PlayerNative.DActionPlayerStop(_playerPtr);
            currentPlaySpeed = 1.0f;
            currentPosition = 0;
            UpdateZoomStatus();
        }

        public override void clearScreen()
        {
            // Asks the native renderer to clear the display without changing the player status.
            PlayerNative.DActionPlayerClearScreen(_playerPtr);
        }

        /// <summary>
        /// Seek the player to the position (in milliseconds).
        /// </summary>
        /// <param name="msTime">milliseconds</param>
        public override void seek(Int64 msTime)
        {
            // Seeking is refused while a recording is being captured or encoded.
            if (isScreenRecordingInProgress)
            {
                return;
            }

            // For example, 1500 ms becomes 15,000,000 hns.
            Int64 hnsTime = msTime * 10000;   // Convert to hns time

            PlayerNative.DActionPlayerSetPosition(_playerPtr, hnsTime);
            // Kept so that ending a scrub with setScrub(false) returns the native player to the
            // last seek target.
            _hnsSeekPosition = hnsTime;
        }

        /// <summary>
        /// Invoke this method after seek operation is done.
        /// Doesn't do anything for now.
        /// </summary>
        public override void seekEnd()
        {
        }

        /// <summary>
        /// Turning scrub on first stores the native current position as the seek target; if
        /// GetPosition fails, the earlier target stays. Turning it off asks the native side to
        /// reset to that target.
        /// </summary>
        public override void setScrub(bool bScrub)
        {
            bool bResetPosition = false;

            if (bScrub == false)
            {
                bResetPosition = true;
            }
            else
            {
                Int64 hnsCurrentPosition;
                uint unFileIndex;
                Int64 hnsSegmentOffset;

                if (PlayerNative.DActionPlayerGetPosition(_playerPtr, out hnsCurrentPosition, out unFileIndex, out hnsSegmentOffset) == true)
                {
                    _hnsSeekPosition = hnsCurrentPosition;
                }
            }
            PlayerNative.DActionPlayerEnableScrub(_playerPtr, bScrub, bResetPosition, _hnsSeekPosition);

        }

        /// <summary>
        /// Specify the decoding resolution.
        /// </summary>
        /// <param name="setting">decoder setting type</param>
        public override void changeDecoderSetting(DecoderSettingType setting)
        {
            // Stored before the early return so the value is kept even when no file is loaded yet.
            _decoderSetting = setting;

            // Don't do anything when there is no video or it is "Unknown" type
            if (_playerPtr == IntPtr.Zero ||
                _currentFilePath == null ||
                _currentFileType == FileType.Unknown)
                return;

            // Pushed to the native player only once a file path and a known file type exist.
            PlayerNative.DActionPlayerSetDecoderResolutionSetting(_playerPtr, (int)_decoderSetting);
        }

        /// <summary>
        /// Saves the flags for later restore and recording, then draws the speed label only when
        /// playlist entry 0 is a movie.
        /// </summary>
        public override void updateRenderSettings(bool drawTitle, bool drawSpeed, bool drawTime, string title)
        {
            _titleLabelEnabled = drawTitle;
            _speedLabelEnabled = drawSpeed;
            _timeLabelEnabled = drawTime;

            // Uses playlist entry 0, not the file that is currently playing, to decide whether
            // speed may be drawn.
            var currentFileData = _dataSource.GetFileDataAtIndex(0);
            PlayerNative.DActionPlayerUpdateRenderSettings(_playerPtr, drawTitle, drawSpeed && currentFileData.FileType == (int)Common.FileType.MOVIE, drawTime, title);
        }

        public override void restoreRenderSettings()
        {
            // Reapplies the saved flags with a null title.
            var currentFileData = _dataSource.GetFileDataAtIndex(0);
            PlayerNative.DActionPlayerUpdateRenderSettings(_playerPtr, _titleLabelEnabled, _speedLabelEnabled && currentFileData.FileType == (int)Common.FileType.MOVIE, _timeLabelEnabled, null);
        }

        public override void UpdateDisplayDateFormatSettings(DisplayDateFormatType type)
        {
            // The enum is passed to the native side as its integer value.
            PlayerNative.DActionPlayerUpdateDisplayDateFormat(_playerPtr, (int)type);
        }

        public override void UpdateDisplaySpeedFormatSettings(DisplaySpeedFormatType type)
        {
            PlayerNative.DActionPlayerUpdateDisplaySpeedFormat(_playerPtr, (int)type);
        }

        /// <summary>
        /// Returns false while another screenshot is pending; otherwise it marks one in progress
        /// and returns the native result.
        /// </summary>
        public override bool takeScreenshot(bool drawTitle, bool drawTime, bool drawSpeed)
        {
            if (screenshotStatus != ScreenshotStatus.NoOperation)
            {
                return false;
            }

            screenshotStatus = ScreenshotStatus.InProgress;

            Int64 hnsCurrentPosition;
            uint unFileIndex;
            Int64 hnsSegmentOffset;

            // The file index and in-file offset select the playlist entry whose title, date and
            // speed are drawn on the capture.
            PlayerNative.DActionPlayerGetPosition(_playerPtr, out hnsCurrentPosition, out unFileIndex, out hnsSegmentOffset);

            // Get title
            string title = _dataSource.DisplayTitleAtIndex((int)unFileIndex);

            // Get recording date
            var currentFileData = _dataSource.GetFileDataAtIndex((int)unFileIndex);
            float overlaySpeed = -1;

            // Get recording speed
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // Recording date as whole seconds since the Unix epoch in UTC.
            var recDate = (ulong)((DateTime)currentFileData.RecDate - origin).TotalSeconds;
            if (currentFileData.Locations != null && currentFileData.Locations.Count > 0)
            {
                var locationArray = currentFileData.Locations;
                // Each location entry covers one second; for example, an offset of 35,000,000 hns
                // gives index 3.
                int frameIndex = (int)(hnsSegmentOffset / 10000000);

                // An index equal to the count reuses the last entry: with 10 entries, index 10
                // uses entry 9. Any index beyond that, or a missing speed value, gives -1.
                if (frameIndex < locationArray.Count)
                {
                    overlaySpeed = locationArray[frameIndex].Speed != null ? (float)locationArray[frameIndex].Speed : -1;
                }
                else if (frameIndex == locationArray.Count)
                {
                    overlaySpeed = locationArray[locationArray.Count - 1].Speed != null ? (float)locationArray[locationArray.Count - 1].Speed : -1;
                }
                else
                {
                    overlaySpeed = -1;
                }
            }

            // The speed overlay is requested only for movie files; the native call returns the
            // success of starting the capture.
            return PlayerNative.DActionPlayerTakeScreenshot(_playerPtr, hnsSegmentOffset, unFileIndex,
                drawTitle,
                drawTime,
                drawSpeed && currentFileData.FileType == (int)Common.FileType.MOVIE,
                title, recDate, overlaySpeed);
        }

        /// <summary>
        /// A source with a resolution of 2880 records at 3840x1920 when the encoder supports 4K;
        /// otherwise playback is paused if it is running, the caller is told, and recording uses
        /// 1920x960.
        /// </summary>
        public override bool startRecording(ShowNotificationCallback callback)
        {
            var fileData = _dataSource.GetFileDataAtIndex(0);
            bool useLargeResolution = fileData.Resolution == 2880;
            if (useLargeResolution && !_encoderCapability.canEncode4K)
            {
                if (playerStatus == PlayerStatus.Started)
                {
                    pause();
                }

                callback(EncoderNotice.IncapableEncode4K);
                useLargeResolution = false;
            }

            var encoderResolutionWidth = (uint)(useLargeResolution ? 3840 : 1920);
            var encoderResolutionHeight = (uint)(useLargeResolution ? 1920 : 960);
            // For example, 2000 ms becomes 20,000,000 hns.
            var hnsStartPosition = _msCurrentPosition * 10000; // ms -> 100 nano seconds
            var result = PlayerNative.DActionPlayerScreenRecordingStartCapture(_playerPtr, hnsStartPosition,
                _timeLabelEnabled, _speedLabelEnabled && fileData.FileType == (int)Common.FileType.MOVIE, _titleLabelEnabled, encoderResolutionWidth, encoderResolutionHeight);
            // The status moves to InProgressRecording only when the native capture started with
            // S_OK.
            if (result == PlayerNative.S_OK)
            {
                screenRecordingStatus = ScreenRecordingStatus.InProgressRecording;
            }

            return result == PlayerNative.S_OK;  // Fail, if result != S_OK
        }

        /// <summary>
        /// Switches the native recorder from capture to encoding; later states arrive through
        /// RecordingStatusCallback, and only a failed start sets Failed here.
        /// </summary>
        public override void stopRecording()
        {
            if (PlayerNative.DActionPlayerScreenRecordingStartEncoding(_playerPtr) != PlayerNative.S_OK)
            {
                screenRecordingStatus = ScreenRecordingStatus.Failed;
            }
        }

        /// <summary>
        /// Sets Canceled at once after the native cancel, without waiting for a callback.
        /// </summary>
        public override void cancelRecording()
        {
            PlayerNative.DActionPlayerScreenRecordingCancel(_playerPtr);
            screenRecordingStatus = ScreenRecordingStatus.Canceled;
        }

        /// <summary>
        /// Initialize GL window and start rendering, which takes about 150 milliseconds.
        /// </summary>
        public override bool initialize(Window parentWindow, Decorator targetElement, Int32Rect glWindowRect, DecoderSettingType decoderSetting)
        {
            // Order: register callbacks, get the parent window handle, create the native render
            // window, host it, hook messages, then push decoder and encoder settings.
            if (_initialized)
                return false;   // cannot initialize again

            IntPtr parentWindowHandle = IntPtr.Zero;
            IntPtr glWindowHandle = IntPtr.Zero;

            if (_playerPtr == IntPtr.Zero)
                return false;

            _decoderSetting = decoderSetting;

            // Register delegates
            _callbackNotifyStatus = NotifyStatusCallback;
            _callbackProgress = ProgressCallback;
            _callbackNotifyRate = NotifyRateCallback;
            _callbackNotifyFileChange = NotifyFileChangeCallback;
            _callbackContinuePlaylist = ContinuePlaylistCallback;
            _callbackNotifyError = NotifyErrorCallback;
            _callbackGetFileInfo = GetFileInfoCallback;
            _callbackRecordingStatus = RecordingStatusCallback;
            _callbackRecordingEncoderProgress = RecordingEncoderProgressCallback;
            _callbackScreenshotCompleted = ScreenshotCompletedCallback;

            // The argument order here (continue-playlist before file-change) differs from the
            // field order and must match the native signature; the user data passed is zero.
            PlayerNative.DActionPlayerSetDelegate(
                  _playerPtr,
                  _callbackNotifyStatus,
                  _callbackProgress,
                  _callbackNotifyRate,
                  _callbackContinuePlaylist,
                  _callbackNotifyFileChange,
                  _callbackNotifyError,
                  _callbackGetFileInfo,
                  _callbackRecordingStatus,
                  _callbackRecordingEncoderProgress,
                  _callbackScreenshotCompleted,
                  IntPtr.Zero);

            // WindowInteropHelper gives zero while the window has no native handle yet; returning
            // false leaves _initialized unset, so a later call can retry.
            parentWindowHandle = new WindowInteropHelper(parentWindow).Handle;
            if (parentWindowHandle == IntPtr.Zero)
                return false;

            glWindowHandle = PlayerNative.DActionPlayerInitialize(_playerPtr, parentWindowHandle,
                    glWindowRect.X, glWindowRect.Y, glWindowRect.Width, glWindowRect.Height);
            if (glWindowHandle == IntPtr.Zero)
                return false;

            // Clears any recording state before hosting the new render window.
            _screenRecordingStatus = ScreenRecordingStatus.NoOperation;
            _glWindowHandle = glWindowHandle;
            _parentWindowHandle = parentWindowHandle;
            _targetElement = targetElement;

            // Places the native render window as the Decorator's child so WPF lays it out, and
            // routes its window messages to ControlMsgFilter.
            _classWin32 = new ClassWin32(_glWindowHandle);
            targetElement.Child = _classWin32;
            _classWin32.MessageHook += new HwndSourceHook(ControlMsgFilter);

            // Copy _decoderSetting value to Player instance.
            // It needs more work to just handover the _decoderSetting value as the function argument.
            PlayerNative.DActionPlayerSetDecoderResolutionSetting(_playerPtr, (int)_decoderSetting);

            // Bit 0 means Full HD encoding is available and bit 1 means 4K.
            uint encodingCapability = PlayerNative.DActionPlayerCheckEncodingCapability(_playerPtr);
            _encoderCapability.canEncodeFHD = (encodingCapability & 0x01) != 0;
            _encoderCapability.canEncode4K = (encodingCapability & 0x02) != 0;

            _initialized = true;
            return true;
        }

        /// <summary>
        /// Shutdown Player completely, no more use of this Player instance.
        /// </summary>
        public override void finalize()
        {
            // Shuts the native player down once; zeroing the handle makes later calls to this
            // method and the finalizer skip native teardown.
            if (_playerPtr == IntPtr.Zero)
                return;

            PlayerNative.DActionPlayerShutdown(_playerPtr);
            _playerPtr = IntPtr.Zero;
        }

        /// <summary>
        /// Start playing the media (playlist)
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <param name="fileType">file type</param>
        /// <returns>OpenResultCode enum value</returns>
        public override OpenResultCode setFile(string filePath, FileType fileType)
        {
            // Only the file type is stored here; the file path is set later from
            // NotifyFileChangeCallback.
            if (_dataSource == null)
                return OpenResultCode.InternalError;

            if (isScreenRecordingInProgress)
            {
                return OpenResultCode.InProcessRecording;
            }

            _currentFileType = fileType;

            // Set video files in playlist mode
            var filePaths = _dataSource.GetPlaylistFilepaths(this);

            // The native playlist is cleared and rebuilt from every path the data source returns;
            // a nonzero add result counts as failure.
            if (!PlayerNative.DActionPlayerClearPlaylist(_playerPtr))
                return OpenResultCode.InternalError;

            if (PlayerNative.DActionPlayerAddToPlaylist(_playerPtr, filePaths, filePaths.Count()) != 0)
                return OpenResultCode.InternalError;


            return OpenResultCode.NoError;
        }

        /// <summary>
        /// A positive delay repaints from a thread-pool task after waiting; zero or a negative
        /// value repaints at once on the calling thread.
        /// </summary>
        private void RepaintDelay(int millisecondsDelay)
        {
            if (millisecondsDelay > 0)
            {
                System.Threading.Tasks.Task.Run(async () => {
                    await System.Threading.Tasks.Task.Delay(millisecondsDelay);

                    PlayerNative.DActionPlayerRepaint(_playerPtr);
                });
            }
            else
            {
                PlayerNative.DActionPlayerRepaint(_playerPtr);
            }
        }

        // Move and resize the render window.
        // this function is needed when Player window size is modified by sibling elements in MainWindow.
        // In this case, it is impossible to catch WM_SIZE message, so need to manually modify Player render window size.
        public override void setGLWindowRect(Int32Rect glWindowRect)
        {
            // Moves and resizes the native render window in parent coordinates and asks for a
            // repaint.
            ClassWin32.MoveWindow(_glWindowHandle, glWindowRect.X, glWindowRect.Y, glWindowRect.Width, glWindowRect.Height, true);
        }

        /// <summary>
        /// Call this function when window is resized, it adjusts the video size appropriately
        /// </summary>
        /// <param name="width">width of the glWindowRect</param>
        /// <param name="height">height of the glWindowRect</param>
        private void resizeGLWindow(int width, int height)
        {
            // Skipped once finalize has zeroed the handle.
            if (_playerPtr != IntPtr.Zero)
            {
                PlayerNative.DActionPlayerResizeWindow(_playerPtr, width, height);
            }
        }

        private void OnResizeWindow(IntPtr lParam)
        {
            // WM_SIZE packs width in the low word and height in the high word; for example,
            // 0x01E00280 gives 640 by 480.
            uint uXCoord = ((uint)lParam.ToInt32()) & 0xFFFF;
            uint uYCoord = ((uint)lParam.ToInt32()) >> 16 & 0xFFFF;

            resizeGLWindow((int)uXCoord, (int)uYCoord);
        }

        private void OnLButtonDown(IntPtr lParam)
        {
            // The casts to short sign-extend the coordinates, which can be negative while the
            // mouse is captured outside the window; 0xFFFF becomes -1.
            _mousePosX = (short)(lParam.ToInt32() & 0xFFFF);
            _mousePosY = (short)(lParam.ToInt32() >> 16 & 0xFFFF);

            _mouseDown = true;

            PlayerNative.DActionPlayerDragStart(_playerPtr, _mousePosX, _mousePosY);
        }

        private void OnMouseMove(IntPtr lParam)
        {
            if (!_mouseDown)
            {
                return;
            }

            // For example, moving from (100, 50) to (110, 45) sends a delta of (10, -5) and stores
            // (110, 45) for the next move.
            int mouseX = (short)(lParam.ToInt32() & 0xFFFF);
            int mouseY = (short)(lParam.ToInt32() >> 16 & 0xFFFF);
            int deltaX = mouseX - _mousePosX;
            int deltaY = mouseY - _mousePosY;

            _mousePosX = mouseX;
            _mousePosY = mouseY;

            PlayerNative.DActionPlayerDragMove(_playerPtr, deltaX, deltaY, mouseX, mouseY);
        }

        private void OnLButtonUp(IntPtr lParam)
        {
            // Ends the drag; the native side gets no drag-end call, so it only stops receiving
            // moves.
            if (_mouseDown == false)
                return;

            _mouseDown = false;
        }

        private bool OnMouseWheel(IntPtr wParam)
        {
            // The high word of wParam is the signed wheel delta, and the arithmetic shift keeps
            // its sign; a positive value means the wheel was turned away from the user.
            int param = wParam.ToInt32() >> 16;

            // Over the render window, a wheel turn zooms in the current mapping mode; outside it,
            // the turn is reported through wheelEvent when allowed, and otherwise left unhandled.
            if (CursorPositionInside())
            {
                PlayerNative.DActionPlayerZoom(_playerPtr, (int)_tableType, param > 0);
                UpdateZoomStatus();
                return true;
            }

            if (_raiseWheelEvent)
            {
                wheelEvent = param > 0 ? 1 : -1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares screen coordinates against the render window's screen rectangle, with the edges
        /// counted as inside.
        /// </summary>
        private bool CursorPositionInside()
        {
            ClassWin32.POINT cursorPos;
            ClassWin32.RECT rcClient;

            if (ClassWin32.GetCursorPos(out cursorPos) && ClassWin32.GetWindowRect(_glWindowHandle, out rcClient))
                if (rcClient.left <= cursorPos.X &&
                    rcClient.right >= cursorPos.X &&
                    rcClient.top <= cursorPos.Y &&
                    rcClient.bottom >= cursorPos.Y)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns zero in all cases and sets handled to stop further WPF processing of the handled
        /// messages.
        /// </summary>
        private IntPtr ControlMsgFilter(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;

            switch (msg)
            {
                case WM_SIZE:
                    OnResizeWindow(lParam);
                    handled = true;
                    break;
                case WM_LBUTTONDOWN:
                    OnLButtonDown(lParam);
                    // Capture makes moves and the release keep arriving while the pointer is
                    // outside the window during a drag.
                    ClassWin32.SetCapture(_classWin32.HwndHost);
                    handled = true;
                    break;
                case WM_MOUSEMOVE:
                    // Focus is taken on every move because Windows sends wheel messages to the
                    // focused window.
                    ClassWin32.SetFocus(hwnd);
                    OnMouseMove(lParam);
                    handled = true;
                    break;
                case WM_LBUTTONUP:
                // A mouse-leave ends a drag in the same way as a button release.
                case WM_MOUSELEAVE:
                    OnLButtonUp(lParam);
                    ClassWin32.ReleaseCapture();
                    handled = true;
                    break;
                case WM_MOUSEWHEEL:
                    handled = OnMouseWheel(wParam);
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }

        private void UpdatePlayerStatusInternal(PlayerStatus newStatus)
        {
            // The setter raises playerStatus; isPlaying is raised separately because it is derived
            // from that status.
            playerStatus = newStatus;
            NotifyPropertyChanged("isPlaying");
        }

        private void UpdatePlaybackFile(string filePath)
        {
            // A null path leaves the previous file and type unchanged.
            if (filePath == null)
                return;

            // The type is derived only when the path changes: a .mov extension, in any case, means
            // Movie, any other extension means Photo.
            if (_currentFilePath == null || _currentFilePath.CompareTo(filePath) != 0)
            {
                string fileExtension = System.IO.Path.GetExtension(filePath);
                FileType newType = (fileExtension.ToLower().CompareTo(".mov") == 0) ? FileType.Movie : FileType.Photo;

                _currentFilePath = filePath;
                _currentFileType = newType;

                // Only the path is announced; the type change raises no notification.
                NotifyPropertyChanged("currentFilePath");
            }
        }

        /// <summary>
        /// Runs at once on the dispatcher thread and otherwise posts to it; NotifyStatusCallback
        /// already posts, so its call runs directly.
        /// </summary>
        private void UpdatePlayerStates(PlayerStatus newStatus)
        {
            System.Windows.Threading.Dispatcher dispatcher = _targetElement.Dispatcher;
            if (System.Threading.Thread.CurrentThread.Equals(dispatcher.Thread))
            {
                UpdatePlayerStatusInternal(newStatus);
            }
            else
            {
                dispatcher.BeginInvoke((Action)(() => { UpdatePlayerStatusInternal(newStatus); }));
            }
        }

        /// <summary>
        /// Asks the native player whether it can zoom further in each direction for the current
        /// state, and publishes both flags.
        /// </summary>
        private void UpdateZoomStatus()
        {
            bool canZoomIn;
            bool canZoomOut;

            PlayerNative.DActionPlayerGetZoomStatus(_playerPtr, out canZoomIn, out canZoomOut);
            this.canZoomIn = canZoomIn;
            this.canZoomOut = canZoomOut;
        }

        /// <summary>
        /// Converts the native integer to PlayerStatus and ignores values the enum does not define.
        /// Opened rereads the zoom limits, and Paused schedules a repaint after 300 ms.
        /// </summary>
        private void NotifyStatusCallback(int status, IntPtr userData)
        {
            PlayerStatus newStatus = (PlayerStatus)Enum.ToObject(typeof(PlayerStatus), status);
            if (Enum.IsDefined(typeof(PlayerStatus), newStatus))
            {
                _targetElement.Dispatcher.BeginInvoke((Action)(() =>
                {
                    UpdatePlayerStates(newStatus);

                    if (newStatus.Equals(PlayerStatus.Opened))
                    {
                        UpdateZoomStatus();
                    }
                    else if (newStatus.Equals(PlayerStatus.Paused))
                    {
                        RepaintDelay(300);
                    }
                }));
            }
        }

        /// <summary>
        /// For example, 123,450,000 hns becomes 12345 ms.
        /// </summary>
        private void ProgressCallback(Int64 hnsTime, IntPtr userData)
        {
            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                currentPosition = hnsTime / 10000; // hns -> ms
            }));
        }

        /// <summary>
        /// Posts the new rate to the UI thread and raises isPlaying alongside it.
        /// </summary>
        private void NotifyRateCallback(float rate, IntPtr userData)
        {
            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                currentPlaySpeed = rate;
                NotifyPropertyChanged("isPlaying");
            }));
        }

        /// <summary>
        /// The segment offset and the file path are updated together on the UI thread, so
        /// currentPositionInSegment uses the new file's start.
        /// </summary>
        private void NotifyFileChangeCallback(string filePath, Int64 hnsSegmentOffset, IntPtr userData)
        {
            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                _msSegmentOffset = hnsSegmentOffset / 10000;
                UpdatePlaybackFile(filePath);
            }));
        }

        /// <summary>
        /// The native continue call is made from the dispatcher thread with the value the native
        /// side passed in.
        /// </summary>
        private void ContinuePlaylistCallback(UInt64 param, IntPtr userData)
        {
            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                PlayerNative.DActionPlayerContinuePlaylist(_playerPtr, param);
            }));
        }

        /// <summary>
        /// Stores the native error code on the UI thread so that the notification is raised there.
        /// </summary>
        private void NotifyErrorCallback(uint errorCode, IntPtr userData)
        {
            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                error = errorCode;
            }));
        }

        /// <summary>
        /// Runs on the calling thread without dispatch and sends the native side the entry's title
        /// (empty when null), its date as Unix seconds and one speed per location, with -1 where a
        /// speed is missing.
        /// </summary>
        private void GetFileInfoCallback(String filePath, uint unFileIndex, IntPtr userData)
        {
            var currentFileData = _dataSource.GetFileDataAtIndex((int)unFileIndex);

            var title = _dataSource.DisplayTitleAtIndex((int)unFileIndex);

            var locationArray = new List<float>();
            if (currentFileData.Locations != null)
            {
                foreach (var location in currentFileData.Locations)
                {
                    if (location.Speed == null)
                    {
                        locationArray.Add(-1f);
                    }
                    else
                    {
                        locationArray.Add((float)location.Speed);
                    }
                }
            }

            if (title == null)
                title = "";

            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            PlayerNative.DActionPlayerSetFileInfo(_playerPtr, filePath, unFileIndex,
                (UInt64)((DateTime)currentFileData.RecDate - origin).TotalSeconds,
                locationArray.ToArray(), (uint)locationArray.Count,
                title);
        }

        /// <summary>
        /// Code 0 means Succeeded and 1 means Failed, 2 leaves the status unchanged, and any other
        /// value means encoding is still running; only that last case skips continuing the
        /// playlist.
        /// </summary>
        private void RecordingStatusCallbackInternal(uint recordingStatus)
        {
            bool needToContinueEncodingPlaylist = true;
            if (recordingStatus == 0)
            {
                screenRecordingStatus = ScreenRecordingStatus.Succeeded;
            }
            else if (recordingStatus == 1)
            {
                screenRecordingStatus = ScreenRecordingStatus.Failed;
            }
            else if (recordingStatus != 2)
            {
                screenRecordingStatus = ScreenRecordingStatus.InProgressEncoding;

                // When encoding job is still in progress, do not continue playlist
                needToContinueEncodingPlaylist = false;
            }

            if (needToContinueEncodingPlaylist)
            {
                // This function should be called in Dispatcher thread
                PlayerNative.DActionPlayerScreenRecordingContinue(_playerPtr);
            }
        }

        /// <summary>
        /// On success the output is moved into the temporary folder with a "tmp-" prefix, after any
        /// earlier file there is deleted; a missing output becomes code 1. The file work runs on
        /// the callback thread and the status change on the dispatcher.
        /// </summary>
        private void RecordingStatusCallback(uint recordingStatus, string outputFilePath, IntPtr userData)
        {
            if (recordingStatus == 0)
            {
                // Move file to the application's temporary folder, which is created when missing
                string newFileName = "tmp-" + System.IO.Path.GetFileName(outputFilePath);
                string newRecordingFilePath = System.IO.Path.Combine(
                        GartaVia.Common.FilePathUtil.GetTmpDirectoryPath(),
                        newFileName);

                System.IO.File.Delete(newRecordingFilePath);
                if (System.IO.File.Exists(outputFilePath))
                {
                    System.IO.File.Move(outputFilePath, newRecordingFilePath);
                    _screenRecordingFilePath = newRecordingFilePath;
                }
                else
                {
                    recordingStatus = 1;
                }
            }

            _targetElement.Dispatcher.BeginInvoke((Action)(() => RecordingStatusCallbackInternal(recordingStatus)));
        }

        /// <summary>
        /// Sets the property directly on the callback thread, so its notification is raised on that
        /// thread.
        /// </summary>
        private void RecordingEncoderProgressCallback(float progress, IntPtr userData)
        {
            encodingProgress = progress;
        }

        /// <summary>
        /// The path is stored first; on the UI thread the outcome is raised and the status then
        /// returns to NoOperation, so observers see the result and another screenshot is allowed,
        /// before the native side is told the completion was handled.
        /// </summary>
        private void ScreenshotCompletedCallback(bool success, string outputFilePath, IntPtr userData)
        {
            ScreenshotStatus newStatus = success ? ScreenshotStatus.Succeeded : ScreenshotStatus.Failed;
            _screenshotFilePath = outputFilePath;

            _targetElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                screenshotStatus = newStatus;
                screenshotStatus = ScreenshotStatus.NoOperation;

                // This function should be called in Dispatcher thread
                PlayerNative.DActionPlayerCallbackScreenshotCompletion(_playerPtr);
            }));
        }

        /// <summary>
        /// The encoder receives this player's native handle together with this instance.
        /// </summary>
        public override DActionEncoder CreateEquirectangularEncoder()
        {
            return new DActionEqrectEncoder(_playerPtr, this);
        }
    }
}
