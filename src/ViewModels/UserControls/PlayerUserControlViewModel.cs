/*
 * Backs a player control: a list of FileData entries serves as the playlist that a DActionPlayer
 * reads through the PlaylistSource interface, and the first entry becomes the current file.
 * SetupViews, run from the constructor and from UpdateFileList, resets the current file, the
 * movie-only flag, the overlay label flags, the speed and time text and the summed movie duration.
 * Assigning Player subscribes to its notifications and registers this object as its data source;
 * OnPropertyChanged then turns player notifications, and this object's own ones, into renamed
 * notifications, command re-queries, render-setting pushes or error dialogs. Commands are built
 * lazily, and their enable checks read the current file and the player's state.
 */
using GartaVia.Common;
using GartaVia.Common.Commands;
using GartaVia.Common.Messengers;
using GartaVia.Models.DataBase;
using GartaVia.Player;
using GartaVia.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FileType = GartaVia.Common.FileType;

namespace GartaVia.ViewModels.UserControls
{
    class PlayerUserControlViewModel : ViewModelBase, DActionPlayer.PlaylistSource
    {
        private DActionPlayer _Player;
        private FileData _FileData;
        /// <summary>
        /// Used when the constructor gets no title and by ResetTitle.
        /// </summary>
        private static String DefaultTitle = "d'Action 360";
        /// <summary>
        /// Order matters: the player addresses entries by index through the PlaylistSource members,
        /// and SetupViews replaces the whole list at once.
        /// </summary>
        public List<GartaVia.Models.DataBase.FileData> _Files;
        private bool _IsMovieOnlyControlVisible;
        /// <summary>
        /// The overlay label flags are written straight to these fields in SetupViews and the
        /// Player setter, so those writes raise no renderSettings notification of their own.
        /// </summary>
        private bool _DispSpeedLabel;
        private string _Speed;
        private bool _DispTimeLabel;                    
        private string _Time;
        private bool _DispTitleLabel;
        private string _Title;
        /// <summary>
        /// Sum of the movie entries' durations, computed in SetupViews.
        /// </summary>
        private long _PlaybackDuration;
        /// <summary>
        /// Last value set through Gamma; it reaches the player only at the moment it is set.
        /// </summary>
        private int _Gamma;
        private bool IsHeaderSelected;

        public PlayerUserControlViewModel(List<GartaVia.Models.DataBase.FileData> fileData,bool IsHeaderSelected,String titleString = null)
        {
            this.IsHeaderSelected = IsHeaderSelected;

            // The title chosen here survives later UpdateFileList calls; only Title and ResetTitle
            // change it.
            _Title = titleString != null ? titleString : DefaultTitle;
            this.SetupViews(fileData);
        }

        /// <summary>
        /// Only detaches from the player's notifications; the base class subscription to this
        /// object's own events stays in place.
        /// </summary>
        public void Dispose()
        {
            if (this.Player != null)
            {
                this.Player.PropertyChanged -= OnPropertyChanged;
            }
        }

        ~PlayerUserControlViewModel()
        {
        }

        // 再生リソース入れ替え(アイコンが選択され赤枠表示後)
        public void UpdateFileList(List<GartaVia.Models.DataBase.FileData> fileData,bool IsHeaderSelected)
        {
            // Rebuilds all file-driven state through SetupViews, keeping the current Player and
            // title.
            this.IsHeaderSelected = IsHeaderSelected;
            SetupViews(fileData);
        }

        private void SetupViews(List<GartaVia.Models.DataBase.FileData> fileData)
        {
            this._Files = fileData;
            // First throws on an empty list, so at least one entry is required; that entry itself
            // may be null.
            this.FileData = fileData.First();
            // A null file is mapped to -1 so the comparison below can run without dereferencing a
            // FileData.
            FileType fileType = (FileType)(FileData == null ? -1 : FileData.FileType);
            IsMovieOnlyControlVisible = fileType == FileType.MOVIE;

            // Writing the fields directly sends nothing to the player here; the Player setter
            // later copies the player's own flags.
            _DispSpeedLabel = false;
            _DispTimeLabel = false;
            _DispTitleLabel = false;

            // Speed and time come from the first recorded location; a null file or null Locations
            // gives "---" for both, but an empty Locations list makes First throw.
            GartaVia.Models.DataBase.LocationData location = this.FileData?.Locations?.First();
            this.UpdateMovieInfo(location);

            long totalDuration = 0;
            // Only movie entries with a known duration count, e.g. movies of 30000 and 45000 plus
            // a non-movie entry give 75000.
            foreach(var item in fileData)
            {
                if(item!=null)
                {
                    if (item.FileType == (int)FileType.MOVIE)
                    {
                        if(item.PlaybackDurationMillis.HasValue)
                        {
                            totalDuration += item.PlaybackDurationMillis.Value;
                        }
                    }
                }
            }
            // Goes through the setter so bindings receive the "PlaybackDuration" notification.
            this.PlaybackDuration = totalDuration;
        }

        public void ResetTitle()
        {
            // Goes through the Title setter, so the default title is also pushed to the player's
            // overlay.
            Title = DefaultTitle;
        }

        /// <summary>
        /// Changes only the current file and its speed and time text; the playlist, the summed
        /// duration and the movie-only flag stay as SetupViews left them.
        /// </summary>
        public void UpdateFileData(FileData fileData)
        {
            this.FileData = fileData;
            GartaVia.Models.DataBase.LocationData location = this.FileData?.Locations?.First();
            this.UpdateMovieInfo(location);
        }

        private void UpdateMovieInfo(GartaVia.Models.DataBase.LocationData location)
        {
            // N0 rounds to a whole number with the culture's group separators, e.g. 42.6 gives "43
            // km/h"; HH is the 24-hour clock, e.g. "14:05:09".
            this.Speed = location?.Speed == null ? "---" : location?.Speed.Value.ToString("N0") + " km/h";
            this.Time = location?.TimeStamp == null ? "---" : location?.TimeStamp.Value.ToString("HH:mm:ss");
        }

        private void DisplayPlayerError(uint playerErrorCode)
        {

            string errorMessage = Languages.ErrorUnexpectedMessage;
            // Only this code gets its own message; every other code shows the generic
            // unexpected-error text.
            if (playerErrorCode == 12002u)
            {
                errorMessage = Languages.ErrorMessageAudioSetting;
            }

            // The dialog is owned by the first open MainWindow found by GetWindow.
            MainWindow mainWindow = this.GetWindow<MainWindow>();
            System.Windows.MessageBox.Show(
                mainWindow,
                errorMessage,
                Languages.ErrorCommonTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

        }

        public DActionPlayer Player
        {
            get { return this._Player; }
            set
            {
                // The old player is detached first, so only the current player's notifications
                // reach OnPropertyChanged.
                if (this._Player != null)
                {
                    this._Player.PropertyChanged -= OnPropertyChanged;
                }

                if (value != null)
                {
                    value.PropertyChanged += OnPropertyChanged;
                }
                this._Player = value;
                if (this._Player != null)
                {
                    // Lets the player pull file paths, FileData and titles through the
                    // PlaylistSource members below.
                    this._Player.dataSource = this;
                }
                RaisePropertyChanged("Player");
                
                // おそらく再描画の為のずらし 無いと再描画が効かない
                if (this._Player != null)
                {
                    // The player's flags are copied into the fields; the renderSettings
                    // notification below comes back through this object's own OnPropertyChanged,
                    // and UpdateRenderSettings sends them to the player together with the current
                    // title.
                    this._DispSpeedLabel = this._Player.speedLabelEnabled;
                    this._DispTimeLabel = this._Player.timeLabelEnabled;
                    this._DispTitleLabel = this._Player.titleLabelEnabled;
                    RaisePropertyChanged("renderSettings");

                }
            }
        }

        public FileData FileData
        {
            get { return this._FileData; }
            set
            {
                this._FileData = value;
                // IsMovieFile is derived from the current file, so it is announced again together
                // with DispSpeedLabel.
                RaisePropertyChanged("FileData");
                RaisePropertyChanged("IsMovieFile");
                RaisePropertyChanged("DispSpeedLabel");
            }
        }

        public bool IsMovieOnlyControlVisible
        {
            get
            {
                return this._IsMovieOnlyControlVisible;
            }
            set
            {
                this._IsMovieOnlyControlVisible = value;
                RaisePropertyChanged("IsMovieOnlyControlVisible");
            }
        }

        public String[] FilePaths
        {
            get
            {
                // Skips null entries and entries without a FileName, so unlike
                // GetPlaylistFilepaths the indexes here need not line up with _Files; a null or
                // empty list gives an empty array.
                var results = new List<String>();

                if(_Files==null || _Files.Count==0)
                {
                    return results.ToArray();
                }

                foreach (FileData data in _Files)
                {
                    if(data==null || data.FileName==null)
                    {
                        continue;
                    }

                    results.Add(data.FilePath);
                }
                return results.ToArray();
            }
        }

        public bool DispSpeedLabel
        {
            get { return this._DispSpeedLabel;}
            set
            {
                this._DispSpeedLabel = value;
                // The label setters raise renderSettings instead of their own names;
                // OnPropertyChanged catches it and pushes all label flags and the title to the
                // player.
                RaisePropertyChanged("renderSettings");
            }
        }

        public string Speed
        {
            get { return this._Speed; }
            set
            {
                this._Speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        public bool DispTimeLabel
        {
            get { return this._DispTimeLabel; }
            set
            {
                this._DispTimeLabel = value;
                RaisePropertyChanged("renderSettings");
            }
        }

        public string Time
        {
            get { return this._Time; }
            set
            {
                this._Time = value;
                RaisePropertyChanged("Time");
            }
        }

        public bool DispTitleLabel
        {
            get { return this._DispTitleLabel; }
            set
            {
                this._DispTitleLabel = value;
                RaisePropertyChanged("renderSettings");
            }
        }

        public string Title
        {
            get { return this._Title; }
            set
            {
                this._Title = value;
                // Raises only renderSettings, which sends the new title to the player's overlay
                // through UpdateRenderSettings.
                RaisePropertyChanged("renderSettings");
            }
        }

        private DelegateCommand _OnZoomIn;
        public DelegateCommand OnZoomIn
        {
            get
            {
                // Each command is built on first access and then reused; OnPropertyChanged calls
                // InvalidateRequerySuggested when the player's status or zoom limits change, to
                // have the enable checks run again.
                if (this._OnZoomIn == null)
                {
                    this._OnZoomIn = new DelegateCommand(() =>
                        {
                            this.Player?.zoomIn();
                        },
                        () =>
                        {
                            // Follows the player's zoom limit; false while no player is set.
                            return this.canZoomIn;
                        }
                    );
                }
                return this._OnZoomIn;
            }
        }

        private DelegateCommand _OnZoomOut;
        public DelegateCommand OnZoomOut
        {
            get
            {
                if (this._OnZoomOut == null)
                {
                    this._OnZoomOut = new DelegateCommand(() =>
                        {
                            this.Player?.zoomOut();
                        },
                        () =>
                        {
                            return this.canZoomOut;
                        }
                    );
                }
                return this._OnZoomOut;
            }
        }

        private DelegateCommand _OnScreenShot;
        public DelegateCommand OnScreenShot
        {
            get
            {
                if (this._OnScreenShot == null)
                {
                    this._OnScreenShot = new DelegateCommand(() =>
                    {
                        // The flags go in title, time, speed order, while UpdateRenderSettings
                        // takes title, speed, time.
                        this.Player.takeScreenshot(this._DispTitleLabel, this._DispTimeLabel, this.DispSpeedLabel);
                    },
                        () =>
                        {
                            return this._FileData != null;
                        }
                    );
                }
                return this._OnScreenShot;
            }
        }

        public bool IsRecording
        {
            get
            {
                // Without a player the status is the enum's zero value; both recording and the
                // encoding that follows count as recording.
                DActionPlayer.ScreenRecordingStatus status = (DActionPlayer.ScreenRecordingStatus)(this.Player?.screenRecordingStatus ?? 0);
                return (status == DActionPlayer.ScreenRecordingStatus.InProgressRecording || status == DActionPlayer.ScreenRecordingStatus.InProgressEncoding);
            }
        }

        private DelegateCommand _OnRec;
        public DelegateCommand OnRec
        {
            get
            {
                if (this._OnRec == null)
                {
                    this._OnRec = new DelegateCommand(() =>
                    {
                        DActionPlayer.ScreenRecordingStatus status = this.Player.screenRecordingStatus;
                        // Recording and encoding both count as in progress, so the command stops
                        // in either state.
                        if (status == DActionPlayer.ScreenRecordingStatus.InProgressRecording || status == DActionPlayer.ScreenRecordingStatus.InProgressEncoding)
                        {
                            this.StopRecording();
                        }
                        else
                        {
                            var window = this.GetWindow<MainWindow>();
                            // ShowEncoderNotice is handed over as the callback for encoder
                            // notices; a false return means recording did not start.
                            if (!this.Player.startRecording(this.ShowEncoderNotice))
                            {
                                System.Windows.MessageBox.Show(Languages.ScreenRecordingFailedMessage);
                            }
                        }
                        // Raised on this object; OnPropertyChanged maps the lowercase name to
                        // IsRecording so bindings refresh.
                        this.RaisePropertyChanged("isRecording");
                    }, () =>
                    {
                        return this._FileData != null;
                    }
                    );
                }
                return this._OnRec;
            }
        }

        private void StopRecording()
        {
            this.Player.stopRecording();
        }

        public bool IsFlip
        {
            get
            {
                // False while no player is set.
                return Player?.flipMode ?? false;
            }
        }

        private DelegateCommand _OnFlip;
        public DelegateCommand OnFlip
        {
            get
            {
                if (this._OnFlip == null)
                {
                    this._OnFlip = new DelegateCommand(() =>
                    {
                        // The player then raises flipMode, which OnPropertyChanged turns into
                        // IsFlip.
                        this.Player?.toggleFlip();
                    },
                    () =>
                    {
                        return this._FileData != null;
                    }
                    );
                }
                return this._OnFlip;
            }
        }

        private DelegateCommand _OnSliderPreviewMouseUp;
        public DelegateCommand OnSliderPreviewMouseUp
        {
            get
            {
                if (this._OnSliderPreviewMouseUp == null)
                {
                    this._OnSliderPreviewMouseUp = new DelegateCommand(() =>
                        {
                        });
                }
                return this._OnSliderPreviewMouseUp;
            }
        }

        private DelegateCommand _OnFullScreen;
        public DelegateCommand OnFullScreen
        {
            get
            {
                if (this._OnFullScreen == null)
                {
                    this._OnFullScreen = new DelegateCommand(() =>
                    {
                    },
                    () =>
                    {
                        return this._FileData != null;
                    });
                }
                return this._OnFullScreen;
            }
        }

        public long CurrentPosition
        {
            get
            {
                // Nothing is stored here: reads come from the player and writes seek it; changes
                // arrive as the player's currentPosition notification, renamed to CurrentPosition
                // in OnPropertyChanged.
                return Player?.currentPosition ?? 0;
            }
            set
            {
                Player?.seek(value);
            }
        }

        public long PlaybackDuration
        {
            get
            {
                return this._PlaybackDuration;
            }
            set
            {
                this._PlaybackDuration = value;
                RaisePropertyChanged("PlaybackDuration");
            }
        }

        public bool IsPlaying
        {
            get
            {
                return Player?.isPlaying ?? false;
            }
        }

        private DelegateCommand _OnPlaybackRateUp;
        public DelegateCommand OnPlaybackRateUp
        {
            get
            {
                if (this._OnPlaybackRateUp == null)
                {
                    this._OnPlaybackRateUp = new DelegateCommand(() =>
                        {
                            this.Player?.changeSpeedForward();
                        },
                        () =>
                        {
                            // Rate changes need a current file, movie-only controls and active
                            // playback.
                            return this._FileData != null && this.IsMovieOnlyControlVisible && this.IsPlaying;
                        }
                    );
                }
                return this._OnPlaybackRateUp;
            }
        }

        private DelegateCommand _OnPlaybackRateDown;
        public DelegateCommand OnPlaybackRateDown
        {
            get
            {
                if (this._OnPlaybackRateDown == null)
                {
                    this._OnPlaybackRateDown = new DelegateCommand(() =>
                        {
                            this.Player?.changeSpeedReverse();
                        },
                        () =>
                        {
                            return this._FileData != null && this.IsMovieOnlyControlVisible && this.IsPlaying;
                        }
                    );
                }
                return this._OnPlaybackRateDown;
            }
        }

        private DelegateCommand _OnTogglePlay;
        public DelegateCommand OnTogglePlay
        {
            get
            {
                if (this._OnTogglePlay == null)
                {
                    this._OnTogglePlay = new DelegateCommand(() =>
                    {
                        if (this.Player == null) return;
                        if (this.Player.isPlaying)
                        {
                            this.Player.pause();
                        }
                        else
                        {
                            this.Player.play();
                        }
                    },
                    () =>
                    {
                        // Unlike the rate commands this needs a ready player rather than a playing
                        // one, so play works from the paused or stopped state.
                        return this._FileData != null && this.IsMovieOnlyControlVisible && this.isReadyToPlay;
                    }
                    );
                }
                return this._OnTogglePlay;
            }
        }

        public Boolean IsMovieFile
        {
            get
            {
                // Recomputed from the current file on each read; the FileData setter announces it.
                return this._FileData != null && this._FileData.FileType == (int)FileType.MOVIE;
            }
        }

        public int Gamma
        {
            get
            {
                return this._Gamma;
            }
            set
            {
                this._Gamma = value;
                // Without a player the value is only stored; the Player setter does not send it
                // later.
                this.Player?.setGamma(value);
                this.RaisePropertyChanged("Gamma");
            }
        }

        public bool isReadyToPlay
        {
            get
            {
                // Opened, Started, Paused or Stopped count as ready; any other status, or no
                // player, gives false.
                if (this.Player == null) return false;

                var playerStatus = this.Player.playerStatus;
                return (
                    playerStatus == PlayerStatus.Opened ||
                    playerStatus == PlayerStatus.Started ||
                    playerStatus == PlayerStatus.Paused ||
                    playerStatus == PlayerStatus.Stopped
                );
            }
        }

        public bool canZoomIn
        {
            get
            {
                return this.Player?.canZoomIn ?? false;
            }
        }

        public bool canZoomOut
        {
            get
            {
                return this.Player?.canZoomOut ?? false;
            }
        }

        /// <summary>
        /// Receives both the player's notifications, through the Player setter, and this object's
        /// own, through the base constructor, so names raised here such as renderSettings or
        /// isRecording come back into this switch. The renamed names, such as CurrentPosition or
        /// IsRecording, match no case, which stops the loop after one round.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            String propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "playerStatus" :
                    // Status changes can enable or disable the play, rate, screenshot and other
                    // commands.
                    CommandManager.InvalidateRequerySuggested();
                    break;
                case "canZoomIn":
                case "canZoomOut":
                    CommandManager.InvalidateRequerySuggested();
                    break;
                case "currentPosition" :
                    RaisePropertyChanged("CurrentPosition");
                    break;
                case "isPlaying" :
                    RaisePropertyChanged("IsPlaying");
                    break;
                case "flipMode":
                    RaisePropertyChanged("IsFlip");
                    break;
                case "renderSettings" :
                    this.UpdateRenderSettings();
                    break;
                case "isRecording":
                    RaisePropertyChanged("IsRecording");
                    break;
                case "error":
                    // Read from the player; zero means no error.
                    var error = this.Player.error;
                    if(error != 0)
                    {
                        // The loading dialog is hidden first so it does not remain open behind the
                        // error message.
                        ShowLoadingDialog(false, null);
                        DisplayPlayerError(error);
                    }
                    break;
            }
        }

        private void UpdateRenderSettings()
        {
            // Arguments go in title flag, speed flag, time flag order, then the title text.
            this.Player?.updateRenderSettings(this._DispTitleLabel,this.DispSpeedLabel,this._DispTimeLabel,this._Title);
        }
        #region DActionPlayer.PlaylistSource
        /// <summary>
        /// Paths are in list order, so index i here matches index i in GetFileDataAtIndex; a null
        /// entry gives a null path.
        /// </summary>
        String[] DActionPlayer.PlaylistSource.GetPlaylistFilepaths(DActionPlayer player)
        {
            String[] results;
            var items = new List<String>();
            foreach(var item in _Files)
            {
                items.Add(item?.FilePath);
            }
            results = items.ToArray();
            return results;
        }

        FileData DActionPlayer.PlaylistSource.GetFileDataAtIndex(int index)
        {
            // Indexes past the end give null; a negative index throws from the list indexer.
            if(index < this._Files.Count())
            {
                return this._Files[index];
            }
            return null;
        }

        String DActionPlayer.PlaylistSource.DisplayTitleAtIndex(int index)
        {
            // Every index gets the same title.
            return _Title;
        }

        #endregion
        public void ShowEncoderNotice(DActionPlayer.EncoderNotice notice)
        {
            // Called by the player as the encoder-notice callback; the notice value is not
            // inspected, so every notice shows the same resolution alert, owned by MainWindow.
            var window = this.GetWindow<MainWindow>();
            System.Windows.MessageBox.Show(window, Languages.ScreenRecordingIncapable4KResolutionAlert, Languages.InformationCommonTitle, MessageBoxButton.OK, MessageBoxImage.Information);

        }
    }
}
