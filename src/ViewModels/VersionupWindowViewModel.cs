/*
 * Drives a window that compares the running version with the latest one fetched from a web API,
 * and lets the user open the update page. Once the view has rendered, OnContentRendered runs
 * SetupViews, which shows a cancelable progress dialog, awaits VersionInfoRepository and closes
 * the dialog. It then either fills the version, release note, URL and message properties, or
 * reports a connection error and closes the window. Cancellation, whether from Cancel or from the
 * dialog, goes through the shared repository instance and the isCancel flag, which SetupViews
 * checks after the await. OnUpdateClicked opens the stored URL only when it is an absolute http or
 * https address.
 */
using GartaVia.Common.Commands;
using GartaVia.Models.Connection;
using GartaVia.Models.Repository;
using GartaVia.Properties;
using GartaVia.Views;
using System;
using System.Diagnostics;
using System.Windows;


namespace GartaVia.ViewModels
{
    /// <summary>
    /// バージョンアップ確認メッセージウィンドウのViewModel
    /// </summary>
    class VersionupWindowViewModel : ViewModelBase
    {
        #region 変数
        private string _CurrentVersion;
        private string _LatestVersion;
        private string _ReleaseNote;
        private string _VersionUpUrl;
        private string _VersionUpMessage;
        private DelegateCommand _OnContentRendered;
        private DelegateCommand _OnUpdateClicked;
        /// <summary>
        /// This is the one progress dialog currently shown; null means none is open, and
        /// ShowProgressDialog uses that as its single-instance guard.
        /// </summary>
        private ProgressDialog pDialog;
        /// <summary>
        /// Cancel or the dialog's cancel event sets this flag, and SetupViews checks it after the
        /// request returns; nothing here resets it, so once set it stays true for this instance.
        /// </summary>
        private bool isCancel;
        #endregion
        #region プロパティ
        /// <summary>
        /// 現在のバージョン
        /// </summary>
        public string CurrentVersion
        {
            get { return _CurrentVersion; }
            set
            {
                if (_CurrentVersion == value)
                {
                    return;
                }
                _CurrentVersion = value;
                RaisePropertyChanged("CurrentVersion");
            }
        }

        /// <summary>
        /// 最新のバージョン
        /// </summary>
        public string LatestVersion
        {
            get { return _LatestVersion; }
            set
            {
                if (_LatestVersion == value)
                {
                    return;
                }
                _LatestVersion = value;
                RaisePropertyChanged("LatestVersion");
            }
        }

        /// <summary>
        /// バージョンのリリースノート
        /// </summary>
        public string ReleaseNote
        {
            get { return _ReleaseNote; }
            set
            {
                if (_ReleaseNote == value)
                {
                    return;
                }
                _ReleaseNote = value;
                RaisePropertyChanged("ReleaseNote");
            }
        }

        /// <summary>
        /// バージョンアップURL取得
        /// </summary>
        public string VersionUpUrl
        {
            get { return _VersionUpUrl; }
            set
            {
                if (_VersionUpUrl == value)
                {
                    return;
                }
                _VersionUpUrl = value;
                RaisePropertyChanged("VersionUpUrl");
            }
        }

        /// <summary>
        /// バージョンアップ確認のメッセージ
        /// </summary>
        public string VersionUpMessage
        {
            get { return _VersionUpMessage; }
            set
            {
                if (_VersionUpMessage == value)
                {
                    return;
                }
                _VersionUpMessage = value;
                RaisePropertyChanged("VersionUpMessage");
            }
        }

        /// <summary>
        /// ロードされた直後トリガー
        /// </summary>
		public DelegateCommand OnContentRendered
        {
            get
            {
                // The command is created lazily on the first read and then reused, so the view
                // binds to the same instance every time.
                if (_OnContentRendered == null)
                {
                    _OnContentRendered
                        = new DelegateCommand(
                            () =>
                            {
                                SetupViews();
                            }
                        );
                }

                return _OnContentRendered;
            }
        }

        /// <summary>
        /// 更新ボタンクリックトリガ
        /// </summary>
		public DelegateCommand OnUpdateClicked
        {
            get
            {
                if (_OnUpdateClicked == null)
                {
                    _OnUpdateClicked
                        = new DelegateCommand(
                            () =>
                            {
                                try
                                {
                                    // バージョンアップページへ
                                    Uri versionUpUri;
                                    if (!Uri.TryCreate(VersionUpUrl, UriKind.Absolute, out versionUpUri)
                                        || (versionUpUri.Scheme != Uri.UriSchemeHttp
                                            && versionUpUri.Scheme != Uri.UriSchemeHttps))
                                    {
                                        throw new InvalidOperationException();
                                    }
                                    // AbsoluteUri is passed rather than the raw string, so the
                                    // launched address is the normalized form of what was
                                    // validated.
                                    Process.Start(versionUpUri.AbsoluteUri);
                                }
                                catch (Exception)
                                {
                                    // 失敗したら通信エラーと表示
                                    ShowInformationDialog(
                                        Languages.ErrorCommonTitle,
                                        Languages.ErrorMessageConnectionError,
                                        MessageBoxImage.Error
                                    );
                                }
                            }
                        );
                }

                return _OnUpdateClicked;
            }
        }

        #endregion

        #region メソッド
        /// <summary>
        ///  明示的なキャンセル
        /// </summary>
        public void Cancel()
        {
            // バージョン情報取得WebAPIキャンセル
            VersionInfoRepository.SharedInstance().Cancel();
            // Cancelling only flags the view model; SetupViews closes the window itself once the
            // pending request returns and sees the flag.
            isCancel = true;
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        private async void SetupViews()
        {
            // 現在のバージョン
            CurrentVersion = ApplicationInfoRepository.GetParsedVersion();

            // プログレスダイアログ生成
            ShowProgressDialog(Languages.ProgressDialogMessageVersionInfoRequesting);
            // 最新バージョン情報を非同期で取得
            var response = await VersionInfoRepository.SharedInstance().GetVersionInfo();

            // プログレスダイアログをクローズ
            CloseProgressDialog();
            // The flag is checked after the dialog is closed, so the owner window is re-enabled
            // first. When the flag is set, the window closes even if the response succeeded, and
            // none of the result properties are filled.
            if(isCancel)
            {
                //もしキャンセルしてるならウィンドウだけ閉じて後の処理を実行しない
                CloseWindow();
                return;
            }
            // 結果で分岐
            if (response.IsSuccess == true)
            {
                // バージョン情報を取得
                VersionInfo receivedVersion = (VersionInfo)response.Data;

                // バージョン情報を反映
                LatestVersion = receivedVersion.GetParsedVersion();
                ReleaseNote = receivedVersion.GetParsedDetail();
                // OnUpdateClicked later validates and opens this URL; it stays null when the
                // request fails.
                VersionUpUrl = receivedVersion.url;
                // アップデートが必要かどうかでメッセージ内容を分ける
                if (ApplicationInfoRepository.Version() < receivedVersion.version)
                {
                    VersionUpMessage = Languages.VersionupNeedUpdate;
                }
                else
                {
                    VersionUpMessage = Languages.VersionupUpdated;
                }
            }
            else
            {
                // 失敗したら通信エラーと表示
                ShowInformationDialog(
                    Languages.ErrorCommonTitle,
                    Languages.ErrorMessageConnectionError,
                    MessageBoxImage.Error
                );
                
                // ウィンドウを閉じる
                CloseWindow();
            }
        }

        // プログレスダイアログを表示する
        private void ShowProgressDialog(string message)
        {
            // 1つのインスタンスのみ表示するようにする
            if (null != pDialog)
            {
                // A second call while a dialog is open does nothing, so neither the disabled owner
                // window nor the cancel handler is duplicated.
                return;
            }

            // 取得したウィンドウを使い、ダイアログのオーナーに設定を行う
            var topMostWindow = this.GetWindow<VersionupWindow>();

            // If no VersionupWindow is found, no dialog is shown and pDialog stays null, so the
            // request still runs but cannot be cancelled from a dialog.
            if (null != topMostWindow)
            {
                // 入力制御、ウィンドウ非アクティブ化
                topMostWindow.IsEnabled = false;

                // プログレスダイアログの表示
                pDialog = new ProgressDialog()
                {
                    IsIndeterminate = false,
                    IsCancelable = true,
                    Owner = topMostWindow,
                    Message = message,
                };
                // This subscription routes the dialog's cancel action to the same repository
                // cancellation and flag that Cancel uses.
                pDialog.ProgressDialogCanceled += OnProgressDialogCanceled;

                pDialog.Show();
            }
        }

        // プログレスダイアログを閉じる
        private void CloseProgressDialog()
        {
            if (null != pDialog)
            {
                // The dialog is closed first, then the owner window that ShowProgressDialog
                // disabled is re-enabled; the window is looked up again rather than kept as a
                // reference.
                pDialog.ForceClose();

                var topMostWindow = this.GetWindow<VersionupWindow>();
                if (null != topMostWindow)
                {
                    // 入力制御、ウィンドウ非アクティブ化を解除
                    topMostWindow.IsEnabled = true;
                }
            }
            // pDialog is cleared even when no dialog existed, so the next ShowProgressDialog call
            // can create a fresh one.
            pDialog = null;
        }

        // プログレスダイアログのキャンセル時の処理
        private void OnProgressDialogCanceled(object sender, EventArgs e)
        {
            // バージョン情報取得WebAPIキャンセル
            VersionInfoRepository.SharedInstance().Cancel();
            // When the awaited request in SetupViews returns, it sees this flag and closes the
            // window instead of showing results.
            isCancel = true;
        }
        #endregion
    }
}
