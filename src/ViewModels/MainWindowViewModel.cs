/*
 * Drives the main window: it loads a folder of recordings into the database, groups them into
 * categories, and rebuilds the player and map view models as the user picks a category, a file or
 * a recording number. Property changes meet in the OnPropertyChanged override: new Categories
 * resize the list, a new SelectedCategory queries Files, and a new SelectedFile replaces both
 * child view models. Startup is a chain from the rendered window through the service and screen
 * checks, the version check, player creation and folder reopening. Player notifications return
 * through OnPlayerPropertyChanged to sync selection, map, zoom, recordings and screenshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interactivity;
using System.IO;
using System.Diagnostics;

using GartaVia.Common;
using GartaVia.Common.Commands;
using GartaVia.Common.Exceptions;
using GartaVia.Common.Messages;
using GartaVia.Models;
using GartaVia.Models.DataBase;
using GartaVia.Models.MediaInfo;
using GartaVia.ViewModels.UserControls;
using GartaVia.Views;
using GartaVia.Properties;
using GartaVia.Player;
using Microsoft.Win32;
using System.Windows.Controls;
using FileType = GartaVia.Common.FileType;

namespace GartaVia.ViewModels
{
    /**<summary>メインウィンドウビューモデル</summary>*/
    class MainWindowViewModel : ViewModelBase
    {
        // <summary>メインウィンドウ描画完了イベントコマンド</summary>
        private DelegateCommand _OnContentRendered;
        // <summary>バージョンチェック完了処理イベントコマンド</summary>
        private DelegateCommand<Boolean> _OnGetVersionInfoCompleted;
        // <summary>バージョン更新ダイアログ閉じる処理通知イベントコマンド</summary>
        private DelegateCommand _OnVersionInfoClosed;
        // <summary>ファイル削除ショートカット入力</summary>
        private DelegateCommand _OnDeleteFileShortCutPressed;

        /**<summary>カテゴリリストの高さ</summary>*/
        private int _CategoryListHeight = 0;
        /**<summary>連画カテゴリリスト</summary>*/
        private ObservableCollection<Category> _Categories = null;
        /**<summary>選択している連画カテゴリ</summary>*/
        private Category _SelectedCategory = null;
        /**<summary>ファイルリスト</summary>*/
        private ObservableCollection<FileData> _Files = null;
        /**<summary>ファイルリスト全て</summary>*/
        private List<FileData> _AllFiles = null;
        /**<summary>選択しているファイル</summary>*/
        private FileData _SelectedFile = null;
        /**<summary>選択しているフォルダのパス</summary>*/
        private string _SelectedFolderPath = null;
        /**<summary>プレイヤーUserControl ViewModel</summary>*/
        private PlayerUserControlViewModel _PlayerViewModel = null;
        /**<summary>地図UserControl ViewModel</summary>*/
        private MapUserControlViewModel _MapViewModel = null;

        // デコーダ環境設定
        private bool _IsDecoderSetting720Checked          = false;
        /// <summary>
        /// Only one of the five resolution flags is true after SetDecoderSetting runs. They mirror
        /// the stored decoder setting for the menu check marks, and nothing here writes them back
        /// to the settings.
        /// </summary>
        private bool _IsDecoderSetting1080Checked         = false;
        private bool _IsDecoderSetting1440Checked         = false;
        private bool _IsDecoderSetting2160Checked         = false;
        private bool _IsDecoderSetting2880Checked         = false;
        /// <summary>
        /// Recomputed each time the settings menu is hovered. It is true only when a player exists
        /// and is not playing.
        /// </summary>
        private bool _IsEnableChangeDecoderSetting        = false;

        /**<summary>Youtube OAuth状態</summary>*/
        private bool _YoutubeOAuthState = false;

        // <summary>カテゴリセルの高さ定数</summary>
        private static int CategoryCellHeight = 34;
        /**<summary>連画カテゴリ雛形リスト</summary>*/
        private static List<Category> CategoryTemplates = new List<Category>()
        {
            new Category()
            {
                // The names are read from the language resources once, when the static fields are
                // initialized, and these Category instances are shared by every list built later.
                // The order of this list is the order in which categories appear, because
                // GetCategories joins against it.
                Name = ResourceUtil.GetLanguagesResource("CategoryNameGeneral"),
                Tag  = RecType.GENERAL,
                Type = FileType.MOVIE,
            },
            new Category()
            {
                Name = ResourceUtil.GetLanguagesResource("CategoryNameCrash"),
                Tag  = RecType.CRASH,
                Type = FileType.MOVIE,
            },
            new Category()
            {
                Name = ResourceUtil.GetLanguagesResource("CategoryNameParking"),
                Tag  = RecType.PARKING,
                Type = FileType.MOVIE,
            },
            new Category()
            {
                Name = ResourceUtil.GetLanguagesResource("CategoryNameManual"),
                Tag  = RecType.MANUAL,
                Type = FileType.MOVIE,
            },
        };
        /**<summary>全て連画カテゴリ</summary>*/
        private static Category CategoryAll = new Category()
        {
            Name = ResourceUtil.GetLanguagesResource("CategoryNameAll"),
            Tag  = RecType.NONE,
            Type = FileType.NONE,
        };
        /**<summary>静止画連画カテゴリ</summary>*/
        private static Category CategoryPicture = new Category()
        {
            Name = ResourceUtil.GetLanguagesResource("CategoryNamePicture"),
            Tag  = RecType.NONE,
            Type = FileType.PICTURE,
        };
        /**<summary>初期カテゴリリスト</summary>*/
        private static ObservableCollection<Category> DefaultCategories = new ObservableCollection<Category>()
        {
            CategoryAll
        };

        /**<summary>コンストラクタ</summary>*/
        public MainWindowViewModel()
            : base()
        {
            // The database is prepared before any later query from FetchFiles or LoadFolder can
            // run.
            DBManager.InitDatabase();

            // The setters skip notifications when the value is unchanged, and both fields already
            // start as null. The names are therefore raised explicitly so the OnPropertyChanged
            // reactions run once: FetchFiles(null) clears the list, and the SelectedFile branch
            // builds the initial player and map view models.
            SelectedCategory = null;
            RaisePropertyChanged("SelectedCategory");
            SelectedFile = null;
            RaisePropertyChanged("SelectedFile");
            // Categories starts as null, so this assignment is a real change, and the
            // OnPropertyChanged branch sets CategoryListHeight to one cell, 34.
            Categories = DefaultCategories;
            // Files is raised explicitly for the same reason as the selections. Raising it
            // directly does not send OnListItemChanged, which the setter would.
            Files = null;
            RaisePropertyChanged("Files");

            YouTubeUpLoader.init();

            UserSettings.SetAppVersionChangedFlg();
        }

        /**<summary>カテゴリリストの高さ</summary>*/
        public int CategoryListHeight
        {
            get
            {
                return _CategoryListHeight;
            }
            private set
            {
                // Assigned only from OnPropertyChanged, as the category count times
                // CategoryCellHeight. The equality check stops a reload with the same number of
                // categories from raising a change.
                if (_CategoryListHeight != value)
                {
                    _CategoryListHeight = value;
                    RaisePropertyChanged("CategoryListHeight");
                }
            }
        }

        /**<summary>連画リスト</summary>*/
        public ObservableCollection<Category> Categories
        {
            get
            {
                return _Categories;
            }
            private set
            {
                // This is a reference comparison, so assigning the same collection instance raises
                // nothing. That is why LoadFolder sets null before assigning the result of
                // GetCategories, which can be the shared DefaultCategories.
                if (_Categories != value)
                {
                    _Categories = value;
                    RaisePropertyChanged("Categories");
                }
            }
        }

        /**<summary>選択している連画</summary>*/
        public Category SelectedCategory
        {
            get
            {
                return _SelectedCategory;
            }
            set
            {
                // This is a reference comparison on Category. GetCategories reuses the static
                // CategoryAll instance, so reselecting it only reaches FetchFiles if the property
                // was cleared first.
                if (_SelectedCategory != value)
                {
                    _SelectedCategory = value;
                    RaisePropertyChanged("SelectedCategory");
                }
            }
        }

        /**<summary>ファイルリスト</summary>*/
        public ObservableCollection<FileData> Files
        {
            get
            {
                return _Files;
            }
            private set
            {
                // Refreshing the list needs a new collection, because changing the existing one
                // never reaches this setter or OnListItemChanged. DisplayDateFormatChanged relies
                // on this by wrapping _AllFiles in a fresh collection.
                if (_Files != value)
                {
                    _Files = value;
                    RaisePropertyChanged("Files");

                    NotifyListItemChanged();
                }
            }
        }

        /**<summary>ファイルリストで選択している項目</summary>*/
        public FileData SelectedFile
        {
            get
            {
                return _SelectedFile;
            }
            set
            {
                // The view learns of the selection through OnListItemSelected, and
                // OnPropertyChanged separately replaces the player and map view models for the
                // chosen file. UpdateCurrentFileSelection writes the field directly to avoid both.
                if (_SelectedFile != value)
                {
                    _SelectedFile = value;
                    RaisePropertyChanged("SelectedFile");

                    NotifyListItemSelected(value);
                }
            }
        }

        /**<summary>選択しているフォルダのパス</summary>*/
        public String SelectedFolderPath
        {
            get
            {
                return _SelectedFolderPath;
            }
            set
            {
                if (_SelectedFolderPath != value)
                {
                    _SelectedFolderPath = value;
                    RaisePropertyChanged("SelectedFolderPath");
                }
            }
        }

        /**<summary>プレイヤーUserControl ViewModel</summary>*/
        public PlayerUserControlViewModel PlayerViewModel
        {
            get
            {
                return _PlayerViewModel;
            }
            set
            {
                // Every assignment disposes the current player view model first, including the
                // rebuilds from SelectedFile and OnRnoSelected. Callers must not keep using an
                // instance after replacing it.
                if (_PlayerViewModel != null)
                {
                    _PlayerViewModel.Dispose();
                }

                // A null value is turned into an empty player view model built with no files.
                // After any assignment the property is therefore not null for bindings or for
                // LoadFolder, which calls ResetTitle on it.
                if (value == null)
                {
                    _PlayerViewModel = new PlayerUserControlViewModel(null, false, null);
                }
                else
                {
                    _PlayerViewModel = value;
                }

                RaisePropertyChanged("PlayerViewModel");
            }
        }

        /**<summary>地図UserControl ViewModel</summary>*/
        public MapUserControlViewModel MapViewModel
        {
            get
            {
                return _MapViewModel;
            }
            set
            {
                // As with PlayerViewModel, null becomes an empty map view model. Unlike
                // PlayerViewModel, the previous map view model is dropped without being disposed.
                if (value == null)
                {
                    _MapViewModel = new MapUserControlViewModel(null, null);
                }
                else
                {
                    _MapViewModel = value;
                }

                RaisePropertyChanged("MapViewModel");
            }
        }

        ///<summary>デコーダ環境設定取得・設定メソッド</summary>
        private void SetDecoderSetting()
        {
            // デコーダ設定初期化
            IsDecoderSetting720Checked      = false;
            IsDecoderSetting1080Checked     = false;
            IsDecoderSetting1440Checked     = false;
            IsDecoderSetting2160Checked     = false;
            IsDecoderSetting2880Checked     = false;

            // フラグから要求解像度を取得
            switch (Settings.Default.DecoderSetting)
            {
                // Stored values 1 to 5 select 720, 1080, 1440, 2160 and 2880 in that order. For
                // example, a stored 4 leaves only IsDecoderSetting2160Checked true.
                case 1:
                    IsDecoderSetting720Checked   = true; break;
                case 2:
                    IsDecoderSetting1080Checked  = true; break;
                case 3:
                    IsDecoderSetting1440Checked  = true; break;
                case 4:
                    IsDecoderSetting2160Checked  = true; break;
                case 5:
                    IsDecoderSetting2880Checked  = true; break;
                
                /* 初期値を設定 */
                default:
                    // Any other stored value, including 0, checks 720, so exactly one flag is set
                    // after every call.
                    IsDecoderSetting720Checked   = true;
                    break;
            }
        }

        public bool IsDecoderSetting720Checked
        {
            get
            {
                return _IsDecoderSetting720Checked;
            }
            set
            {
                // There is no equality check, so every assignment raises the change, even when the
                // value is unchanged.
                _IsDecoderSetting720Checked = value;
                RaisePropertyChanged("IsDecoderSetting720Checked");
            }
        }

        public bool IsDecoderSetting1080Checked
        {
            get
            {
                return _IsDecoderSetting1080Checked;
            }
            set
            {
                _IsDecoderSetting1080Checked = value;
                RaisePropertyChanged("IsDecoderSetting1080Checked");
            }
        }

        public bool IsDecoderSetting1440Checked
        {
            get
            {
                return _IsDecoderSetting1440Checked;
            }
            set
            {
                _IsDecoderSetting1440Checked = value;
                RaisePropertyChanged("IsDecoderSetting1440Checked");
            }
        }

        public bool IsDecoderSetting2160Checked
        {
            get
            {
                return _IsDecoderSetting2160Checked;
            }
            set
            {
                _IsDecoderSetting2160Checked = value;
                RaisePropertyChanged("IsDecoderSetting2160Checked");
            }
        }

        public bool IsDecoderSetting2880Checked
        {
            get
            {
                return _IsDecoderSetting2880Checked;
            }
            set
            {
                _IsDecoderSetting2880Checked = value;
                RaisePropertyChanged("IsDecoderSetting2880Checked");
            }
        }

        ///<summary>デコーダ情報表示の可不可取得メソッド</summary>
        public bool VisibilityDecoderSetting
        {
            get
            {
                /* Windowsのバージョンを取得 */
                Version version = Environment.OSVersion.Version;

                /* 初期値の設定 */
                bool mflg = true;
                // The running OS version is compared with 6.2, by major number and then minor
                // number; build and revision are ignored. A version of 6.1 gives false, 6.2 and
                // 6.3 give true, and 10.0 gives true from the major comparison alone.
                Version wversion;

                /* mflgをfalseにする基準を設定 */
                wversion = new Version("6.2");

                /* mflgに値を代入 */
                if (version.Major < wversion.Major) { mflg = false; }

                /* 同じWindowの世代だったらマイナーバージョンを比較 */
                else if (version.Major == wversion.Major)
                {
                    if (version.Minor < wversion.Minor) { mflg = false; }
                }

                /* mflgを返す */
                return mflg;
            }
        }

        public bool IsDisplayRootFolderDesktopChecked
        {
            get
            {
                // The stored flag is read on every get: 0 selects the desktop root and 1 the
                // computer root. At most one of the two properties is true.
                return (UserSettings.GetRootFolderShowFlg() == 0);
            }
            set
            {
                // The assigned value is ignored, and any write, true or false, stores 0. Nothing
                // is raised here, so the check marks refresh only when
                // OnDisplayRootFolderMenuOpened raises both names.
                UserSettings.SetRootFolderShowFlg(0);
            }
        }

        public bool IsDisplayRootFolderMyComputerChecked
        {
            get
            {
                return (UserSettings.GetRootFolderShowFlg() == 1);
            }
            set
            {
                // Works like the desktop setter, but stores 1.
                UserSettings.SetRootFolderShowFlg(1);
            }
        }

        /// <summary>デコーダー環境設定がDisable状態にできるかチェック</summary>
        public bool IsEnableChangeDecoderSetting
        {
            get
            {
                return _IsEnableChangeDecoderSetting;
            }
            set
            {
                _IsEnableChangeDecoderSetting = value;
                RaisePropertyChanged("IsEnableChangeDecoderSetting");
            }
        }


        public bool IsDisplayDateFormatYmdChecked
        {
            get
            {
                // True when the stored date format is year-month-day. This pair of properties acts
                // as a radio group over one setting.
                return UserSettings.GetDisplayDateFormat() == DisplayDateFormatType.DisplayDateFormatYmd;
            }
            set
            {
                // The assigned value is ignored. The setter stores the format and then calls
                // DisplayDateFormatChanged, which notifies listeners and rebuilds Files so the
                // listed dates are formatted again.
                UserSettings.SetDisplayDateFormat(DisplayDateFormatType.DisplayDateFormatYmd);
                DisplayDateFormatChanged();
            }
        }

        public bool IsDisplayDateFormatMdyChecked
        {
            get
            {
                return UserSettings.GetDisplayDateFormat() == DisplayDateFormatType.DisplayDateFormatMdy;
            }
            set
            {
                UserSettings.SetDisplayDateFormat(DisplayDateFormatType.DisplayDateFormatMdy);
                DisplayDateFormatChanged();
            }
        }


        public bool IsDisplaySpeedFormatKphChecked
        {
            get
            {
                return UserSettings.GetDisplaySpeedFormat() == DisplaySpeedFormatType.DisplaySpeedFormatKph;
            }
            set
            {
                // Stores kilometres per hour and raises OnDisplaySpeedFormatChanged. Unlike the
                // date format, the file list is not rebuilt.
                UserSettings.SetDisplaySpeedFormat(DisplaySpeedFormatType.DisplaySpeedFormatKph);
                DisplaySpeedFormatChanged();
            }
        }

        public bool IsDisplaySpeedFormatMphChecked
        {
            get
            {
                return UserSettings.GetDisplaySpeedFormat() == DisplaySpeedFormatType.DisplaySpeedFormatMph;
            }
            set
            {
                UserSettings.SetDisplaySpeedFormat(DisplaySpeedFormatType.DisplaySpeedFormatMph);
                DisplaySpeedFormatChanged();
            }
        }

        /// 削除機能がDisable状態にできるかチェック
        public bool IsEnableDeleteFIle
        {
            get
            {
                // The lifted not turns a missing view model or player into null, and ?? maps that
                // null to false. Deleting is therefore enabled only when a player exists and
                // isPlaying is false. The value is refreshed only when OnEditMenuOpened raises
                // this name.
                return !(PlayerViewModel?.Player?.isPlaying) ?? false;
            }
        }


        /// 表示設定がDisable状態にできるかチェック
        public bool IsEnableDisplaySetting
        {
            get
            {
                // Follows the same rule as IsEnableDeleteFIle and is refreshed when
                // OnDisplayMenuOpened raises it.
                return !(PlayerViewModel?.Player?.isPlaying) ?? false;
            }
        }

         public Boolean YoutubeOAuthState
         {
             get
             {
                 return _YoutubeOAuthState;
             }
             set
             {
                 // Set from SNSUpLoader.checkYoutubeOAuthState each time the settings menu is
                 // hovered. YoutubeAccountMenuTitle reads this value, but its own change is raised
                 // separately by OnAccountSettingMenuOpened.
                 _YoutubeOAuthState = value;
                 RaisePropertyChanged("YoutubeOAuthState");
             }
         }

         public String YoutubeAccountMenuTitle
         {
             get
             {
                 String requestOAuthTitle = Languages.MenuYoutubeSignIn;
                 String accountName = Settings.Default.YoutubeAccountName;

                 // The sign-out text, formatted with the account name, appears only when a stored
                 // name exists and OAuth is currently valid. A saved name without a valid OAuth
                 // state still shows the sign-in text.
                 if (String.IsNullOrEmpty(accountName) || YoutubeOAuthState == false)
                 {
                     return requestOAuthTitle;
                 }
                 return String.Format(Languages.MenuYoutubeSignOut, accountName);
             }
         }

        /**<summary>ファイルリスト生成</summary>
         *<param name="category">選択カテゴリ</param>
         */
        private void FetchFiles(Category category)
        {
            // A null category clears both the list and the selection without touching the database
            // or _AllFiles.
            if (category == null)
            {
                Files = null;
                SelectedFile = null;
                return;
            }

            try
            {
                // The query is keyed by the category's file type and recording type, both cast to
                // int.
                List<FileData> files = DBManager.FindFiles((int)category.Type, (int)category.Tag);
                // _AllFiles keeps the unfiltered query result, including null or empty, for
                // OnRnoSelected, DisplayDateFormatChanged and GetGroupingFiles. It is updated only
                // when the query returns.
                _AllFiles = files;

                // An empty result leaves Files null rather than an empty collection.
                if (files == null || files.Count() == 0)
                {
                    Files = null;
                    return;
                }

                Files = new ObservableCollection<FileData>(files);
            }
            catch (DBException e)
            {
                // Only DBException is handled here: the list is cleared and the error text is
                // shown with the exception. Other exceptions propagate to the caller and leave
                // Files as it was.
                Files = null;

                String title = Languages.ErrorCommonTitle;
                String message = Languages.ErrorUnexpectedMessage + "\n\n" + e;
                ShowInformationDialog(title, message, MessageBoxImage.Error);
            }
        }

        /**<summary>フォルダ選択コマンド</summary>*/
        private DelegateCommand<OpenFileDialogMessage> _OnFolderSelected = null;
        /**<summary>フォルダ選択イベントコマンド</summary>*/
        public DelegateCommand<OpenFileDialogMessage> OnFolderSelected
        {
            get
            {
                if (_OnFolderSelected == null)
                {
                    // Created once on first access and then cached. A missing message or result
                    // path becomes null, which LoadFolder ignores.
                    _OnFolderSelected = new DelegateCommand<OpenFileDialogMessage>((m) =>
                    {
                        LoadFolder(m?.ResultPath);
                    });
                }
                return _OnFolderSelected;
            }
        }

        /**<summary>連画リスト選択イベントコマンド</summary>*/
        private DelegateCommand<FileData> _OnRnoSelected = null;
        /**<summary>連画リスト選択イベントコマンド</summary>*/
        public DelegateCommand<FileData> OnRnoSelected
        {
            get
            {
                if (_OnRnoSelected == null)
                {
                    // Builds the playback list for one recording number: every file in _AllFiles
                    // with the same RNONumber and RecDateForSort as the clicked header, in
                    // ascending RecTimeForSort order. For example, RNO 12 on one date with files
                    // at 10:00, 10:02 and 10:01 gives them in the order 10:00, 10:01, 10:02.
                    _OnRnoSelected = new DelegateCommand<FileData>((m) =>
                    {
                        // 対象ファイルをリスト化
                        List<FileData> selectFiles =
                            (from a in _AllFiles
                             where a.RNONumber == m.RNONumber && a.RecDateForSort == m.RecDateForSort
                             orderby a.RecTimeForSort
                             select a
                            ).ToList();

                        // プレーヤー再生
                        PlayerUserControlViewModel playerUserControl
                            = new PlayerUserControlViewModel(selectFiles, true, getCurrentTitleText());
                        // Assigning through the property disposes the previous player view model.
                        // The new one keeps the old title, because getCurrentTitleText was
                        // evaluated before this assignment.
                        PlayerViewModel = playerUserControl;

                        // 地図
                        MapUserControlViewModel mapUserControl
                            = new MapUserControlViewModel(selectFiles[0], selectFiles.ToArray());
                        // The map gets the first file of the group and the whole group as an
                        // array.
                        MapViewModel = mapUserControl;

                        // Raised after both child view models are replaced, so listeners see the
                        // new player and map.
                        NotifyListHeaderSelected(m);
                    });
                }
                return _OnRnoSelected;
            }
        }

        private String getCurrentTitleText()
        {
            // Read before a replacement so the next player view model can carry the same title.
            // Returns null when no player view model exists yet.
            return _PlayerViewModel?.Title;
        }

        /**<summary>フォルダを開く</summary>
         *<param name="folderPath">フォルダパス</param>
         */
        private void LoadFolder(String folderPath)
        {
            // Null or empty paths return at once, which covers a missing result path and a missing
            // remembered folder.
            if (String.IsNullOrEmpty(folderPath))
            {
                return;
            }

            List<FileData> files = null;
            Exception exception  = null;
            List<String> errorMessages = null;

            // Playback is paused before the modal progress dialog opens.
            _PlayerViewModel?.Player?.pause();

            ProgressDialog dialog = new ProgressDialog()
            {
                Message = Languages.ProgressDialogMessageFolderOpening,
                IsIndeterminate = true,
                IsCancelable = true,
                Owner = this.GetWindow<MainWindow>()
            };
            // The action receives a cancellation token. The locals files, errorMessages and
            // exception are captured here and read after the dialog returns.
            dialog.ShowDialogWithProgressAction((cToken) =>
            {
                // フォルダ内ファイルの取得、解析、データベース登録
                try
                {
                    // FileLoader returns the parsed files and fills errorMessages for skipped
                    // files. The database is initialized again before the records are inserted,
                    // and the same token is passed to both long steps.
                    files = FileLoader.Load(folderPath, out errorMessages, cToken);
                    DBManager.InitDatabase();
                    DBManager.InsertFiles(files, cToken);
                }
                catch (OperationCanceledException oe)
                {
                    // Cancellation is passed on out of the action instead of being recorded as a
                    // load error. Any other failure is kept in exception and reported after the
                    // dialog closes.
                    throw oe;
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });
            // Three outcomes count as failure: an exception from the action, an exception recorded
            // by the dialog itself, or a DialogResult of false. Each of them clears the remembered
            // folder and falls back to the single All category.
            bool isError = false;

            // エラー発生時の確認処理
            if (exception != null)
            {
                isError = true;

                String title = Languages.ErrorCommonTitle;
                String message = String.Empty;
                // DBException and FileException get the load-failure text, and anything else gets
                // the unexpected-error text. Both append the exception's string form after a blank
                // line.
                if (exception is DBException || exception is FileException)
                {
                    message = Languages.ErrorLoadFilesMessage + "\n\n" + exception;
                }
                else
                {
                    message = Languages.ErrorUnexpectedMessage + "\n\n" + exception;
                }
                ShowInformationDialog(title, message, MessageBoxImage.Error);
            }
            if (dialog.Exception != null)
            {
                isError = true;

                String title = Languages.ErrorCommonTitle;
                String message = Languages.ErrorUnexpectedMessage + "\n\n" + dialog.Exception;
                ShowInformationDialog(title, message, MessageBoxImage.Error);
            }
            if (isError || (dialog.DialogResult == false) )
            {
                // Clearing the saved path means OpenFileDialogIfNeeded will raise OnOpenFileDialog
                // next time instead of reopening this folder.
                UserSettings.SetLastSelectedFolderPath(null);
                // Both are cleared before reassignment because GetCategories(null) returns the
                // same DefaultCategories instance and First() returns the same CategoryAll. The
                // reference-comparing setters would otherwise raise nothing.
                Categories = null;
                SelectedCategory = null;
                SelectedFile = null;

                // カテゴリリスト生成
                Categories = GetCategories(null);
                // 最初の項目を選択
                SelectedCategory = Categories?.First();
                _PlayerViewModel.ResetTitle();
                return;
            }

            // 不正なファイルがあった
            if (errorMessages?.Count > 0)
            {
                // Skipped files do not stop the load. Their messages are listed under a heading,
                // shown as information, and loading continues.
                String title = Languages.InformationCommonTitle;
                StringBuilder message = new StringBuilder();
                message.AppendLine(Languages.ErrorMessageSkippedFile);
                message.AppendLine("");
                foreach(String errorMessage in errorMessages)
                {
                    message.AppendLine(errorMessage);
                }
                ShowInformationDialog(title, message.ToString(), MessageBoxImage.Information);
            }

            _PlayerViewModel.ResetTitle();

            // A folder with no usable files reports an error but still rebuilds the categories,
            // which fall back to DefaultCategories. Only a folder that yields files is remembered.
            if (files.Count() == 0)
            {
                String title   = Languages.ErrorCommonTitle;
                String message = Languages.ErrorMessageFileNotFound;
                ShowInformationDialog(title, message, MessageBoxImage.Error);
            }
            else
            {
                UserSettings.SetLastSelectedFolderPath(folderPath);
            }

            // 再生途中
            Categories = null;
            // Resetting to null first forces SelectedCategory to change even when the first
            // category is the shared CategoryAll again. FetchFiles then runs against the newly
            // inserted records.
            SelectedCategory = null;
            SelectedFile = null;

            // カテゴリリスト生成
            Categories = GetCategories(files);

            // 最初の項目を選択
            SelectedCategory = Categories?.First();
        }

        /**<summary>レンダリングに反映されていたらプレイヤーで再生している連画を選択する</summary>*/
        private void UpdateCurrentFileSelection()
        {
            // Runs when the player reports a new currentFilePath, for example while it moves
            // through a group started by OnRnoSelected.
            if (_PlayerViewModel == null)
            {
                return;
            }

            DActionPlayer player = _PlayerViewModel.Player;
            if (player != null)
            {
                // The player's path is searched only in the displayed Files; a file that is not in
                // the current list is ignored.
                FileData fileData = FindFileData(player.currentFilePath);
                if (fileData == null) return;
                _PlayerViewModel.UpdateFileData(fileData);
                _MapViewModel.UpdateFileData(fileData);
                // The backing field is written directly so the SelectedFile setter and its
                // OnPropertyChanged branch do not rebuild and dispose the playing player; the
                // existing player and map view models are updated in place instead. Because the
                // field already holds fileData, a later write of the same value through
                // SelectedFile raises nothing.
                _SelectedFile = fileData;
                (this.GetWindow<MainWindow>()).FileListBox.SelectedItem = fileData;
            }
        }

        /**<summary>レンダリングに反映されていたらマップ位置を更新する</summary>*/
        private void UpdateCurrentPosition()
        {
            if (_PlayerViewModel == null)
            {
                return;
            }

            DActionPlayer player = _PlayerViewModel.Player;
            // -1 marks that no player exists. The map is updated only when a map view model exists
            // and a position was read.
            Int64 currentPosition = -1;
            if (player != null)
            {
                currentPosition = player.currentPositionInSegment;
            }
            if (_MapViewModel != null && currentPosition != -1)
            {
                _MapViewModel.UpdateCurrentPosition(currentPosition);
            }
        }

        /**<summary>プレイヤーで拡大縮小ボタン押下げた場合、地図の拡大縮小も行う</summary>*/
        private void UpdateWheelEvent()
        {
            // Only the sign of wheelEvent matters: a positive value zooms the map in by one step,
            // a negative value zooms out by one, and zero does nothing.
            int curWheelEvent = _PlayerViewModel.Player.wheelEvent;

            if (curWheelEvent > 0)
            {
                // 拡大
                _MapViewModel.IncrementZoom();
            }
            else if (curWheelEvent < 0)
            {
                // 縮小
                _MapViewModel.DecrementZoom();
            }
        }

        /** <summary>スクリーン録画ステータス検知</summary> */
        private void OnScreenRecordingStatus()
        {
            // Statuses not listed below are ignored. InProgressEncoding may arrive repeatedly, and
            // ShowProgressDialog returns early while its dialog is already open.
            DActionPlayer.ScreenRecordingStatus screenRecordingStatus = _PlayerViewModel.Player.screenRecordingStatus;

            switch (screenRecordingStatus)
            {
                case DActionPlayer.ScreenRecordingStatus.InProgressEncoding:
                    ShowProgressDialog(Languages.ProcessingEncoderMessage);
                    break;

                case DActionPlayer.ScreenRecordingStatus.Succeeded:
                    CloseProgressDialog();
                    OnScreenRecordingSucceeded();
                    break;

                case DActionPlayer.ScreenRecordingStatus.Failed:
                    // On failure the error message is shown first, and then the progress dialog is
                    // closed and the main window re-enabled.
                    ShowInformationDialog(
                        Languages.ErrorCommonTitle,
                        Languages.ErrorMessageScreenRecordingFailed,
                        MessageBoxImage.Error
                    );
                    CloseProgressDialog();
                    break;

                case DActionPlayer.ScreenRecordingStatus.Canceled:
                    CloseProgressDialog();
                    break;
            }
        }

        /**<summary>スクリーン録画が成功した際の処理を記述</summary>*/
        private void OnScreenRecordingSucceeded()
        {
            // Runs after CloseProgressDialog, so the save dialog is owned by a main window that is
            // enabled again.
            DActionPlayer player = _PlayerViewModel.Player;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title      = Languages.ScreenCaptureSaveDialogMessage;
            dialog.FileName   = "";
            dialog.DefaultExt = "mp4";
            dialog.Filter     = "Video Files (.mp4)|*.mp4";
            MainWindow window = GetWindow<MainWindow>();
            bool? result = dialog.ShowDialog(window);
            if (result == true)
            {
                try
                {
                    // File.Move does not overwrite, so an existing file at the chosen path is
                    // deleted first. The save dialog's default overwrite prompt has already asked
                    // the user.
                    if (File.Exists(dialog.FileName))
                    {
                        File.Delete(dialog.FileName);
                    }
                    File.Move(player.screenRecordingFilePath, dialog.FileName);
                    // The creation time is set to now because File.Move keeps the temporary file's
                    // creation time.
                    File.SetCreationTime(dialog.FileName, DateTime.Now);

                    ShowInformationDialog(
                        "",
                        Languages.ScreenCaptureCompleted,
                        MessageBoxImage.Information
                    );
                    // Explorer's /select switch opens the containing folder with the saved file
                    // highlighted. The path is quoted so spaces in it survive.
                    Process.Start("explorer.exe", "/select,\"" + dialog.FileName + "\"");
                }
                catch (Exception)
                {
                    // A failure in the delete, move, timestamp or Explorer launch shows one
                    // generic file-operation error, even when the move itself succeeded.
                    ShowInformationDialog(
                        "",
                        Languages.ErrorMessageFileOperation,
                        MessageBoxImage.Error
                    );
                }
            }
            else
            {
                // Declining to save discards the temporary recording.
                File.Delete(player.screenRecordingFilePath);
            }
        }

        /**<summary>スクリーンショットステータス検知</summary>*/
        private void OnScreenshotStatus()
        {
            DActionPlayer player = _PlayerViewModel.Player;
            DActionPlayer.ScreenshotStatus screenshotStatus = player.screenshotStatus;
            String screenshotFilePath = player.screenshotFilePath;

            // NoOperation and InProgress need no action, so only a finished result, success or
            // failure, continues.
            if (screenshotStatus == DActionPlayer.ScreenshotStatus.NoOperation ||
                screenshotStatus == DActionPlayer.ScreenshotStatus.InProgress)
            {
                return;
            }

            if (screenshotStatus == DActionPlayer.ScreenshotStatus.Failed)
            {
                ShowInformationDialog(
                    Languages.ErrorCommonTitle,
                    Languages.ErrorMessageFailedScreenshot,
                    MessageBoxImage.Error
                );
                return;
            }

            // A successful screenshot follows the same save, move, timestamp and Explorer steps as
            // a screen recording, with a PNG filter.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = Languages.ScreenshotSaveDialogMessage;
            dialog.FileName = "";
            dialog.DefaultExt = "png";
            dialog.Filter = "Image Files (.png)|*.png";
            MainWindow window = GetWindow<MainWindow>();
            bool? result = dialog.ShowDialog(window);
            if (result == true)
            {
                try
                {
                    if (File.Exists(dialog.FileName))
                    {
                        File.Delete(dialog.FileName);
                    }
                    File.Move(player.screenshotFilePath, dialog.FileName);
                    File.SetCreationTime(dialog.FileName, DateTime.Now);

                    ShowInformationDialog(
                        "",
                        Languages.ScreenshotSuccess,
                        MessageBoxImage.Information
                    );
                    Process.Start("explorer.exe", "/select,\"" + dialog.FileName + "\"");
                }
                catch (Exception)
                {
                    ShowInformationDialog(
                        "",
                        Languages.ErrorMessageFileOperation,
                        MessageBoxImage.Error
                    );
                }
            }
            else
            {
                // Cancelling the save dialog deletes the temporary screenshot.
                File.Delete(player.screenshotFilePath);
            }
        }

        /** <summary>エンコード進捗検知</summary> */
        private void OnEncodingProgress()
        {
            DActionPlayer player = _PlayerViewModel.Player;

            // encodingProgress is passed on as a float and scaled to the 0 to 100 range by
            // UpdateProgressDialog.
            UpdateProgressDialog(player.encodingProgress);
        }

        /**<summary>ウィンドウクローズコマンド</summary>*/
        private DelegateCommand _OnWindowClosed;
        /**<summary>ウィンドウクローズイベントコマンド</summary>*/
        public DelegateCommand OnWindowClosed
        {
            get
            {
                if (_OnWindowClosed == null)
                {
                    // The command does nothing when executed.
                    _OnWindowClosed = new DelegateCommand(()=>
                        {
                        }
                    );
                }
                return _OnWindowClosed;
            }
        }

        /// <summary>メインウィンドウ描画完了イベントコマンド</summary>
        public DelegateCommand OnContentRendered
        {
            get
            {
                if (_OnContentRendered == null)
                {
                    _OnContentRendered = new DelegateCommand(() =>
                    {
                        // A nonzero result from starting the native player service aborts startup:
                        // an error is shown and the process exits with code 0.
                        if (Player.PlayerNative.DActionPlayerServiceStartup() != 0)
                        {
                            String errorMessage = Properties.Languages.ErrorMessageAppStartupFailed;
                            this.ShowInformationDialog(String.Empty, errorMessage, MessageBoxImage.Error);
                            Environment.Exit(0);
                        }

                        // The screen size check is the second gate and runs only after the player
                        // service has started.
                        if (!CommonUtil.CheckScreenSize())
                        {
                            this.ShowInformationDialog(String.Empty, Languages.ErrorMessageDisplayResolution, MessageBoxImage.Error);
                            Environment.Exit(0);
                        }

                        // Raises OnCheckVersionInfo. Startup continues only when
                        // OnGetVersionInfoCompleted is executed.
                        CheckVersionInfo();
                    });
                }
                return _OnContentRendered;
            }
        }

        /// <summary>バージョンチェック完了処理イベントコマンド</summary>
        public DelegateCommand<Boolean> OnGetVersionInfoCompleted
        {
            get
            {
                if (_OnGetVersionInfoCompleted == null)
                {
                    _OnGetVersionInfoCompleted = new DelegateCommand<Boolean>((result) =>
                    {
                        // True opens the version-up dialog and stops here, and the remaining steps
                        // then run from OnVersionInfoClosed. False runs them at once, so on both
                        // paths the player is created before any folder loads.
                        if (result)
                        {
                            OpenVersionUpDialog();
                            return;
                        }

                        // The player is created and its changes hooked to OnPlayerPropertyChanged
                        // before OpenFileDialogIfNeeded may call LoadFolder.
                        CreatePlayerInstance();
                        OpenFileDialogIfNeeded();
                    });
                }
                return _OnGetVersionInfoCompleted;
            }
        }

        /// <summary>バージョン更新ダイアログ閉じる処理通知イベントコマンド</summary>
        public DelegateCommand OnVersionInfoClosed
        {
            get
            {
                if (_OnVersionInfoClosed == null)
                {
                    _OnVersionInfoClosed = new DelegateCommand(() =>
                    {
                        CreatePlayerInstance();
                        OpenFileDialogIfNeeded();
                    });
                }
                return _OnVersionInfoClosed;
            }
        }

        /// <summary>ファイル削除ショートカット入力イベントコマンド</summary>
        public DelegateCommand OnDeleteFileShortCutPressed
        {
            get
            {
                if (_OnDeleteFileShortCutPressed == null)
                {
                    _OnDeleteFileShortCutPressed = new DelegateCommand(() =>
                    {
                        // Only raises OnDeleteFileShortCut; nothing is deleted here.
                        NotifyDeleteFileShortCut();
                    });
                }
                return _OnDeleteFileShortCutPressed;
            }
        }

        /**<summary>設定メニューマウス入ったコマンド</summary>*/
        DelegateCommand _OnSettingMenuMouseEntered;
        /**<summary>設定メニューマウス入ったコマンド</summary>*/
        public DelegateCommand OnSettingMenuMouseEntered
        {
            get
            {
                if (_OnSettingMenuMouseEntered == null)
                {
                    _OnSettingMenuMouseEntered = new DelegateCommand(
                        () =>
                        {
                            // Both values are read again on every hover of the settings menu. The
                            // decoder choice is enabled by the same null-to-false rule as
                            // IsEnableDeleteFIle, so it is disabled during playback or when there
                            // is no player.
                            YoutubeOAuthState = SNSUpLoader.checkYoutubeOAuthState();
                            IsEnableChangeDecoderSetting = !(PlayerViewModel?.Player?.isPlaying) ?? false;
                        });
                }
                return _OnSettingMenuMouseEntered;
            }
        }



        /**<summary>デコーダ環境設定メニュー開いたコマンド</summary>*/
        DelegateCommand _OnDecoderSettingMenuOpened;
        /**<summary>デコーダ環境設定メニュー開いたコマンド</summary>*/
        public DelegateCommand OnDecoderSettingMenuOpened 
        {
            get 
            {
                if (_OnDecoderSettingMenuOpened == null)
                {
                    _OnDecoderSettingMenuOpened = new DelegateCommand(
                        () =>
                        {
                            // Opening the decoder menu reads Settings.Default.DecoderSetting
                            // again, so the check marks match the stored value.
                            SetDecoderSetting();
                        });
                }
                return _OnDecoderSettingMenuOpened;
            }
        }


        /**<summary>Editメニュー開いたコマンド</summary>*/
        DelegateCommand _OnEditMenuOpened;
        /**<summary>Editメニュー開いたコマンド</summary>*/
        public DelegateCommand OnEditMenuOpened
        {
            get
            {
                if (_OnEditMenuOpened == null)
                {
                    _OnEditMenuOpened = new DelegateCommand(() =>
                    {
                        // The enable state is computed in the getter. Raising its name when the
                        // menu opens makes the binding read the current playing state.
                        RaisePropertyChanged("IsEnableDeleteFIle");
                    });
                }
                return _OnEditMenuOpened;
            }
        }

        /**<summary>Displayメニュー開いたコマンド</summary>*/
        DelegateCommand _OnDisplayMenuOpened;
        /**<summary>Displayメニュー開いたコマンド</summary>*/
        public DelegateCommand OnDisplayMenuOpened
        {
            get
            {
                if (_OnDisplayMenuOpened == null)
                {
                    _OnDisplayMenuOpened = new DelegateCommand(() =>
                    {
                        RaisePropertyChanged("IsEnableDisplaySetting");
                    });
                }
                return _OnDisplayMenuOpened;
            }
        }

        /**<summary>Display/Date Formatメニュー開いたコマンド</summary>*/
        DelegateCommand _OnDisplayDateFormatMenuOpened;
        /**<summary>Display/Date Formatメニュー開いたコマンド</summary>*/
        public DelegateCommand OnDisplayDateFormatMenuOpened
        {
            get
            {
                if (_OnDisplayDateFormatMenuOpened == null)
                {
                    _OnDisplayDateFormatMenuOpened = new DelegateCommand(() =>
                    {
                        // Both names are raised because selecting one format changes the other's
                        // check mark, and neither setter raises anything.
                        RaisePropertyChanged("IsDisplayDateFormatYmdChecked");
                        RaisePropertyChanged("IsDisplayDateFormatMdyChecked");

                    });
                }
                return _OnDisplayDateFormatMenuOpened;
            }
        }

        /**<summary>Display/Show Top Folderメニュー開いたコマンド</summary>*/
        DelegateCommand _OnDisplayRootFolderMenuOpened;
        /**<summary>Display/Show Top Folderメニュー開いたコマンド</summary>*/
        public DelegateCommand OnDisplayRootFolderMenuOpened
        {
            get
            {
                if (_OnDisplayRootFolderMenuOpened == null)
                {
                    _OnDisplayRootFolderMenuOpened = new DelegateCommand(() =>
                    {
                        RaisePropertyChanged("IsDisplayRootFolderDesktopChecked");
                        RaisePropertyChanged("IsDisplayRootFolderMyComputerChecked");
                    });
                }
                return _OnDisplayRootFolderMenuOpened;
            }
        }

        /**<summary>Display/Speed Formatメニュー開いたコマンド</summary>*/
        DelegateCommand _OnDisplaySpeedFormatMenuOpened;
        /**<summary>Display/Speed Formatメニュー開いたコマンド</summary>*/
        public DelegateCommand OnDisplaySpeedFormatMenuOpened
        {
            get
            {
                if (_OnDisplaySpeedFormatMenuOpened == null)
                {
                    _OnDisplaySpeedFormatMenuOpened = new DelegateCommand(() =>
                    {
                        RaisePropertyChanged("IsDisplaySpeedFormatKphChecked");
                        RaisePropertyChanged("IsDisplaySpeedFormatMphChecked");
                    });
                }
                return _OnDisplaySpeedFormatMenuOpened;
            }
        }

        /**<summary>設定/アカウント設定メニュー開いたコマンド </summary> */
        DelegateCommand _OnAccountSettingMenuOpened;
        /**<summary>設定/アカウント設定メニュー開いたコマンド</summary>*/
        public DelegateCommand OnAccountSettingMenuOpened
        {
            get
            {
                if (_OnAccountSettingMenuOpened == null)
                {
                    _OnAccountSettingMenuOpened = new DelegateCommand(() =>
                    {
                        RaisePropertyChanged("YoutubeAccountMenuTitle");
                    });
                }
                return _OnAccountSettingMenuOpened;
            }
        }

        /** <summary>エンコード進捗ダイアログ</summary> */
        private ProgressDialog pEncodingProgressDialog = null;
        /** <summary>エンコード進捗ダイアログ表示</summary> */
        private void ShowProgressDialog(String message)
        {
            // Only one encoding dialog exists at a time, and repeated calls while it is open do
            // nothing.
            if (pEncodingProgressDialog != null)
            {
                return;
            }

            MainWindow window = GetWindow<MainWindow>();
            if (window != null)
            {
                // The main window is disabled while the modeless dialog is open, and
                // CloseProgressDialog enables it again. If the window is not found, no dialog is
                // created.
                window.IsEnabled = false;
                pEncodingProgressDialog = new ProgressDialog()
                {
                    Minimum               = 0,
                    Maximum               = 100,
                    IsIndeterminate       = false,
                    IsCancelable          = true,
                    Owner                 = window,
                    Message               = message
                };
                // Cancelling the dialog is forwarded to the player through
                // OnProgressDialogCanceled.
                pEncodingProgressDialog.ProgressDialogCanceled += OnProgressDialogCanceled;
                pEncodingProgressDialog.Show();
            }
        }

        /** <summary>エンコード進捗ダイアログ非表示</summary> */
        private void CloseProgressDialog()
        {
            if (pEncodingProgressDialog != null)
            {
                pEncodingProgressDialog.ForceClose();
                MainWindow window = GetWindow<MainWindow>();
                if (window != null)
                {
                    window.IsEnabled = true;
                }
            }
            // The field is cleared in every case so the next ShowProgressDialog can open a fresh
            // dialog.
            pEncodingProgressDialog = null;
        }

        /** <summary>エンコード進捗ダイアログ更新</summary> */
        private void UpdateProgressDialog(float progress)
        {
            if (pEncodingProgressDialog != null)
            {
                // progress is a fraction, and the cast truncates, so 0.425 becomes 42. Updates
                // that arrive with no open dialog are dropped.
                pEncodingProgressDialog.Value = (int)(progress * 100);
            }
        }

        /** <summary>ダイアログキャンセル時の処理</summary> */
        private void OnProgressDialogCanceled(object sender, EventArgs e)
        {
            _PlayerViewModel.Player.cancelRecording();
        }


        /**<summary>プロパティ変更通知</summary>
         *<param name="sender">イベント発生オブジェクト</param>
         *<param name="e">引数</param>
         */
        protected override void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The base handling runs first, and then this class reacts to its own property names.
            base.OnPropertyChanged(sender, e);

            MainWindowViewModel windowViewModel = sender as MainWindowViewModel;

            switch (e.PropertyName)
            {
                case "Categories":
                    ObservableCollection<Category> categories = windowViewModel.Categories;
                    // The height is the count times CategoryCellHeight. All, General, Crash and
                    // Picture give 4 × 34 = 136, and a null list gives 0.
                    CategoryListHeight = (categories != null) ? categories.Count() * CategoryCellHeight : 0;
                    break;
                case "SelectedCategory":
                    // 選択された連画カテゴリからリストを生成する
                    FetchFiles(windowViewModel.SelectedCategory);
                    // By the time OnCategoryChanged is raised, FetchFiles has already replaced
                    // Files, or cleared it together with the selection.
                    NotifyCategoryChanged();
                    break;
                case "SelectedFile":
                    // プレイヤー更新
                    PlayerUserControlViewModel playerUserControl
                        = new PlayerUserControlViewModel(new List<FileData>() { windowViewModel.SelectedFile }, false, getCurrentTitleText());
                    // Every selection change, including one to null, replaces both child view
                    // models. The new player receives only the selected file and the previous
                    // title.
                    PlayerViewModel = playerUserControl;
                    // 地図
                    MapUserControlViewModel mapUserControl
                        = new MapUserControlViewModel(windowViewModel.SelectedFile, null);
                    // The map receives the selected file and no group array, unlike in
                    // OnRnoSelected.
                    MapViewModel = mapUserControl;
                    break;
            }
        }
        protected void OnPlayerPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // These names come from the player callback registered in CreatePlayerInstance. Names
            // not listed are ignored.
            switch (e.PropertyName)
            {
                case "currentFilePath":
                    this.UpdateCurrentFileSelection();
                    break;
                case "currentPosition":
                    this.UpdateCurrentPosition();
                    break;
                case "Player.WheelEvent":
                    this.UpdateWheelEvent();
                    break;
                case "Player.ScreenRecordingStatus":
                    this.OnScreenRecordingStatus();
                    break;
                case "Player.EncodingProgress":
                    this.OnEncodingProgress();
                    break;
                case "Player.ScreenshotStatus":
                    this.OnScreenshotStatus();
                    break;
            }
        }

        /**<summary>バージョンチェック処理開始通知</summary>*/
        public event EventHandler<EventArgs> OnCheckVersionInfo;
        /**<summary>バージョンチェック処理開始を通知する</summary>*/
        public void CheckVersionInfo()
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null delegate. Every notifier below uses the same pattern.
            EventHandler<EventArgs> handler = OnCheckVersionInfo;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>バージョンアップ催促ダイアログ表示通知</summary>*/
        public event EventHandler<EventArgs> OnOpenVersionUpDialog;
        /**<summary>バージョンアップ催促ダイアログを開く通知</summary>*/
        public void OpenVersionUpDialog()
        {
            EventHandler<EventArgs> handler = OnOpenVersionUpDialog;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>フォルダ選択ダイアログ表示通知</summary>*/
        public event EventHandler<EventArgs> OnOpenFileDialog;
        /**<summary>フォルダ選択ダイアログを開く通知</summary>*/
        public void OpenFileDialogIfNeeded()
        {
            string lastSelectedPath = UserSettings.GetLastSelectedFolderPath();
            // The remembered folder is reopened only if the path is non-empty and the directory
            // still exists. Otherwise OnOpenFileDialog is raised.
            if (!string.IsNullOrEmpty(lastSelectedPath) && Directory.Exists(lastSelectedPath))
            {
                LoadFolder(lastSelectedPath);
            }
            else
            {
                EventHandler<EventArgs> handler = OnOpenFileDialog;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        /**<summary>リスト項目選択通知</summary>*/
        public event EventHandler<ListBoxItemChangeEventArgs> OnListItemSelected;
        /**<summary>リスト項目が選択されたことを通知する</summary>*/
        public void NotifyListItemSelected(FileData data)
        {
            // The selected file, which may be null, is sent in the args' data field.
            ListBoxItemChangeEventArgs args = new ListBoxItemChangeEventArgs();
            args.data = data;
            EventHandler<ListBoxItemChangeEventArgs> handler = OnListItemSelected;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /**<summary>連画ヘッダ選択通知</summary>*/
        public event EventHandler<ListBoxItemChangeEventArgs> OnListHeaderSelected;
        /**<summary>連画ヘッダリスト項目が選択されたことを通知する</summary>*/
        public void NotifyListHeaderSelected(FileData data)
        {
            // Raised from OnRnoSelected with the clicked header file, after the player and map
            // have been rebuilt for its group.
            ListBoxItemChangeEventArgs args = new ListBoxItemChangeEventArgs();
            args.data = data;
            EventHandler<ListBoxItemChangeEventArgs> handler = OnListHeaderSelected;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /**<summary>連画カテゴリ変更通知</summary>*/
        public event EventHandler<EventArgs> OnCategoryChanged;
        /**<summary>連画カテゴリが変更されたことを通知する</summary>*/
        public void NotifyCategoryChanged()
        {
            EventHandler<EventArgs> handler = OnCategoryChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>連画リスト変更通知</summary>*/
        public event EventHandler<EventArgs> OnListItemChanged;
        /**<summary>連画リストが変更されたことを通知する</summary>*/
        public void NotifyListItemChanged()
        {
            // Raised from the Files setter on every reference change, including a change to null.
            EventHandler<EventArgs> handler = OnListItemChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>日付フォーマット設定変更通知</summary>*/
        public event EventHandler<EventArgs> OnDisplayDateFormatChanged;
        /**<summary>日付フォーマット設定が変更されたことを通知する</summary>*/
        public void DisplayDateFormatChanged()
        {
            // Listeners are told first, and the list is rebuilt afterwards.
            EventHandler<EventArgs> handler = OnDisplayDateFormatChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }

            // A new collection instance is required because the Files setter reacts only to a
            // different reference. Raising Files also sends OnListItemChanged. Before any folder
            // was fetched there is no list to show again.
            if (_AllFiles != null)
            {
                Files = new ObservableCollection<FileData>(_AllFiles);
            }
        }

        /**<summary>速度フォーマット設定変更通知</summary>*/
        public event EventHandler<EventArgs> OnDisplaySpeedFormatChanged;
        /**<summary>速度フォーマット設定が変更されたことを通知する</summary>*/
        public void DisplaySpeedFormatChanged()
        {
            EventHandler<EventArgs> handler = OnDisplaySpeedFormatChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>ファイルの削除が発生したことを通知する</summary>*/
        public event EventHandler<EventArgs> OnDeleteFileShortCut;
        /**<summary>ファイルの削除が発生したことを通知する</summary>*/
        public void NotifyDeleteFileShortCut()
        {
            EventHandler<EventArgs> handler = OnDeleteFileShortCut;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /**<summary>プレイヤー生成とプロパティ監視の開始</summary>*/
        public void CreatePlayerInstance()
        {
            // The window's player control creates the player and registers OnPlayerPropertyChanged
            // as its change callback, so all player notifications enter through that method.
            GetWindow<MainWindow>().PlayerUserControl.CreatePlayerInstance(OnPlayerPropertyChanged);
        }

        /**<summary>カテゴリリスト生成
         * ファイルがない場合は未生成、
         * 動画ファイルがある場合は MANUAL GENERAL CRASH PARKING
         * 静止画ファイルがある場合は 末尾にPICTUREを追加する
         *<param name="files">ファイルリスト</param>
         *<returns>生成したカテゴリリスト、ファイルがない場合は未生成</returns>
         */
        public ObservableCollection<Category> GetCategories(List<FileData> files)
        {
            // With no files, the shared DefaultCategories holding only All is returned. Callers
            // that rely on the reference-comparing Categories setter must clear it first.
            if (files == null || files.Count() == 0)
            {
                return DefaultCategories;
            }

            // Collects the distinct recording types of movie files, excluding NONE. The ascending
            // sort does not decide the result order, because the join below follows
            // CategoryTemplates.
            IEnumerable<int> recTypes = (
                from x in files
                where x.RecType != (int)RecType.NONE && x.FileType == (int)FileType.MOVIE
                orderby x.RecType ascending
                select x.RecType
            ).Distinct();

            // Non-empty only if at least one picture file exists, and only its count is used.
            IEnumerable<int> havePicture = (
                from x in files
                where x.FileType == (int)FileType.PICTURE
                select x.FileType
            ).Distinct();

            // Keeps the templates whose Tag matches a present type, in template order. For movies
            // of types CRASH and GENERAL plus one picture, the final list is All, General, Crash,
            // Picture.
            List<Category> newCategories = (
                from x in CategoryTemplates
                join y in recTypes on x.Tag equals (RecType)y
                select x
            ).ToList();

            // All is always first, and Picture is last when present. The entries are the shared
            // static Category instances, not copies.
            newCategories.Insert(0, CategoryAll);
            if (havePicture.Count() > 0) newCategories.Add(CategoryPicture);

            return new ObservableCollection<Category>(newCategories);
        }

        /**<summary>指定ファイルより後の日時のファイルをリストで返す</summary>
         *<param name="fileData">ファイルの日時を取得したいファイルのオブジェクト</param>
         *<returns>指定ファイルより後の日時のファイル一覧 ファイル未取得時はnull</returns>
         * <remark>
         * 指定ファイルが指定されていない場合は引数のファイルのみのリストを返します。
         * </remark>
         */
        private List<FileData> GetFileSection(FileData fileData)
        {
            if (fileData == null)
            {
                return null;
            }
            // With no current list, or with a file that lacks a sort date or time, the result is
            // just the given file.
            if ((_Files?.Count ?? 0) == 0 || (String.IsNullOrEmpty(fileData?.RecDateForSort) || String.IsNullOrEmpty(fileData?.RecTimeForSort)))
            {
                return new List<FileData>() { fileData };
            }

            // Time strings are compared with String.CompareTo, and a file with no time string
            // counts as earlier and is left out. With a sort date of 20200101 and a time of
            // 120000, same-type files on that date at 120000 and 120100 are kept and 115959 is
            // dropped. The orderby then sorts by time and name, because all other keys are equal.
            return (
                from a in _Files
                where (
                    a.FileType == fileData.FileType                 // ファイルタイプ
                    && a.RecType == fileData.RecType                // 連画タイプ
                    && (a.RecDateForSort?.Equals(fileData.RecDateForSort) ?? false) // 撮影日時
                    && (a.RecTimeForSort?.CompareTo(fileData.RecTimeForSort) ?? -1) >= 0
                )
                orderby a.RecDateForSort descending, a.FileType, a.RecType, a.RecTimeForSort, a.FileName
                select a
            ).ToList();
        }

        /**<summary>指定ファイルより後の日時のファイルをリストで返す [全カテゴリ]</summary>
            *<param name="fileData">ファイルの日時を取得したいファイルのオブジェクト</param>
            *<returns>指定ファイルより後の日時のファイル一覧 ファイル未取得時はnull</returns>
            * <remark>
            * 指定ファイルが指定されていない場合は引数のファイルのみのリストを返します。
            * </remark>
            */
        private List<FileData> GetFileSectionAllType(FileData fileData)
        {
            if (fileData == null)
            {
                return null;
            }
            if ((_Files?.Count ?? 0) == 0 || (String.IsNullOrEmpty(fileData?.RecDateForSort) || String.IsNullOrEmpty(fileData?.RecTimeForSort)))
            {
                return new List<FileData>() { fileData };
            }

            // Selects files with the same date only, across all types, sorted by type, recording
            // type, time and name. The result is the tail of that list starting at the given file.
            List<FileData> selectFiles = (
                from a in _Files
                where (a.RecDateForSort?.Equals(fileData.RecDateForSort) ?? false)
                orderby a.FileType, a.RecType, a.RecTimeForSort, a.FileName
                select a
            ).ToList();

            // IndexOf finds the given file in the sorted list. With five same-date files and the
            // given one at index 2, GetRange(2, 3) returns it and the two after it.
            int currentIndex = selectFiles.IndexOf(fileData);

            return selectFiles.GetRange(currentIndex, selectFiles.Count() - currentIndex);
        }

        /** <summary>地図ページ向け一覧取得メソッド</summary> */
        private List<FileData> GetGroupingFiles()
        {
            // Returns null when nothing has been fetched or the last query was empty.
            if (_AllFiles == null || _AllFiles.Count == 0)
            {
                return null;
            }

            // 動画のみ選択
            List<FileData> movieFiles = (
                from x in _AllFiles.Where(a => a.FileType == (int)FileType.MOVIE)
                orderby x.RecTimeForSort
                group x by x.RNONumber into y
                select y.First()
            ).ToList();
            //静止画のみ選択
            List<FileData> pictureFiles = (
                from x in _AllFiles.Where(a => a.FileType == (int)FileType.PICTURE)
                select x
            ).ToList();

            // Movies are sorted by time before grouping, and grouping keeps that order, so each
            // RNONumber is represented by its earliest movie; all pictures follow unchanged. For
            // example, three movies of RNO 5 at 10:00, 10:01 and 10:02 plus one picture yield the
            // 10:00 movie and then the picture.
            return movieFiles.Concat(pictureFiles).ToList();
        }

        /// <summary>ファイルデータの検索メソッド</summary>
        private FileData FindFileData(String filePath)
        {
            // Only the displayed Files are searched, not _AllFiles.
            if (_Files == null)
            {
                return null;
            }

            foreach (FileData fileData in _Files)
            {
                // Compares with culture-sensitive String.CompareTo. A zero result is a match, and
                // the first match wins.
                if (fileData.FilePath.CompareTo(filePath) == 0)
                {
                    return fileData;
                }
            }
            return null;
        }

        /**<summary>ファイルの削除</summary>
         * <param name="files">ファイル一覧</param>
         */
        public void DeleteFiles(List<FileData> files)
        {
            // The dialog is not cancelable, so once started every file in the list is attempted.
            ProgressDialog dialog = new ProgressDialog()
            {
                Message = Languages.ProgressDialogMessageDeleteFiles,
                IsIndeterminate = false,
                IsCancelable = false,
                Owner = GetWindow<MainWindow>()
            };

            // 削除できなかったファイルのファイル名一覧
            List<String> error = new List<String>();
            // hasDBError also triggers the full folder reload after the dialog closes. It is set
            // on a database failure and also when any file could not be deleted.
            bool hasDBError    = false;

            dialog.ShowDialogWithProgressAction((cToken) =>
            {
                List<int> ids = new List<int>();
                foreach (FileData file in files)
                {
                    // 動画ファイルを先に削除する
                    string m_path = file.FilePath;
                    // Database ids are collected only for files actually removed from disk, so a
                    // file that could not be deleted keeps its record.
                    if (!DeleteFile(m_path))
                    {
                        error.Add(file.FileName);
                    } 
                    else
                    {
                        ids.Add(file.Id);

                        // After a deleted movie, its companion log file is removed when it exists.
                        // It is the same path with the .LOG extension, as FileLoader pairs them, and
                        // a failure here is neither reported nor counted.
                        if (m_path.Contains("MOV"))
                        {
                            string l_path = Path.ChangeExtension(m_path, "LOG");
                            if (File.Exists(l_path))
                            {
                                DeleteFile(l_path);
                            }
                        }
                    }
                }
                // If nothing was deleted, the database is untouched and the list is not fetched
                // again. Any failed names still cause a reload below.
                if (ids.Count == 0)
                {
                    return;
                }

                try
                {
                    // ファイル削除に成功した分のDBを削除する
                    hasDBError = !DBManager.DeleteFiles(ids);
                }
                catch (Exception)
                {
                    // A false return and an exception are treated alike.
                    hasDBError = true;
                }

                if (!hasDBError)
                {
                    // リストの再生成
                    Category category = SelectedCategory;
                    // On success the list is fetched again for the selected category, inside the
                    // progress action.
                    FetchFiles(category);
                }
            });

            // 削除できなかったファイルがいたら
            if (error.Count > 0)
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine(Languages.ErrorMessageDeleteFile);
                foreach (String fileName in error)
                {
                    message.AppendLine(fileName);
                }
                String title = Languages.InformationCommonTitle;
                ShowInformationDialog(title, message.ToString(), MessageBoxImage.Information);
                // Any file that failed to delete also forces the reload, so the list matches the
                // disk again.
                hasDBError = true; // リスト再生成
            }

            // DBエラーが発生したなどでファイル削除に失敗があったら
            if (hasDBError)
            {
                // リストの再生成
                string lastSelectedPath = UserSettings.GetLastSelectedFolderPath();
                // The reload runs LoadFolder on the remembered folder, with its own progress
                // dialog, parsing and inserting its files again. With no remembered folder it
                // returns at once.
                LoadFolder(lastSelectedPath);
            }
        }

        /**<summary>ファイルの削除</summary>
         * <param name="path">ファイルパス</param>
         * <returns>削除成功した場合はtrue、失敗したらfalse</returns>
         */
        private bool DeleteFile(String path)
        {
            FileInfo file = new FileInfo(path);
            try
            {
                // Any exception from FileInfo.Delete becomes false. FileInfo.Delete does not throw
                // for a missing file, so that case reports success.
                file.Delete();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

    }
}
