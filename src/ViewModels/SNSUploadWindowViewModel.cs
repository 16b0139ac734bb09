/*
 * Holds the form state for a video upload window as bindable properties: title, description,
 * camera direction, whether resizing is enabled, output size and privacy level. Each settable
 * property raises a change notification only when the new value differs from the stored one. The
 * window title is rebuilt on every read from a localized string and the stored YouTube account
 * name. The constructor decides once whether size selection is enabled.
 */
using GartaVia.Common;
using GartaVia.Models;
using GartaVia.Models.Repository;
using GartaVia.Properties;
using GartaVia.Views;
using Google.Apis.Util.Store;
using Microsoft.Win32;

namespace GartaVia.ViewModels
{
    class SNSUploadWindowViewModel : ViewModelBase
    {
        #region 変数
        /// <summary>
        /// 動画投稿の形式
        /// </summary>
        public SNSType type;
        private string _Title;
        private string _Description;
        /// <summary>
        /// These are the values the form starts with before the user changes anything: downward
        /// camera, HD size and private visibility.
        /// </summary>
        private CameraDirectionType _CameraDirectionType = CameraDirectionType.Downward;
        private bool _IsSNSSizeEnable;
        private SNSSizeType _SNSSizeType = SNSSizeType.SizeHD;
        private SNSPrivacyType _SNSPrivacyType = SNSPrivacyType.Private;
        #endregion

        #region プロパティ
        /// <summary>
        /// ウィンドウタイトルの文字列を返します
        /// </summary>
        public string WindowTitle
        {
            get
            {
                // The title is recomputed on each read, and no PropertyChanged is raised for it
                // here, so a changed account name appears only when the binding reads the property
                // again.
                var ret = Languages.SNSUploadTitle;
                var accountName = Settings.Default.YoutubeAccountName;
                if (string.IsNullOrEmpty(accountName))
                {
                    return ret;
                }
                // With an account name of "user", the result is the localized title immediately
                // followed by "(user)" with no space between them; a null or empty name leaves the
                // plain title.
                return ret + "(" + accountName + ")";
            }
        }

        /// <summary>
        /// 動画のタイトル
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                // This is an ordinal string comparison, so setting the same text again raises
                // nothing, while replacing an empty string with null does count as a change.
                if (_Title != value)
                {
                    _Title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 動画の概要
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// 動画のカメラ方向
        /// </summary>
        public CameraDirectionType CameraDirectionType
        {
            get { return _CameraDirectionType; }
            set
            {
                if (_CameraDirectionType == value)
                {
                    return;
                }
                _CameraDirectionType = value;
                RaisePropertyChanged("CameraDirectionType");
            }
        }

        /// <summary>
        /// サイズ変更を有効にするか
        /// </summary>
        public bool IsSNSSizeEnable
        {
            get { return _IsSNSSizeEnable; }
            set
            {
                if (_IsSNSSizeEnable == value)
                {
                    return;
                }
                // The constructor also assigns this property; a false result from
                // CommonUtil.IsWin8OrMore matches the default false, so in that case no
                // notification is raised.
                _IsSNSSizeEnable = value;
                RaisePropertyChanged("IsSNSSizeEnable");
            }
        }

        /// <summary>
        /// 動画のサイズ
        /// </summary>
        public SNSSizeType SNSSizeType
        {
            get { return _SNSSizeType; }
            set
            {
                if (_SNSSizeType == value)
                {
                    return;
                }
                _SNSSizeType = value;
                RaisePropertyChanged("SNSSizeType");
            }
        }

        /// <summary>
        /// 動画の公開設定
        /// </summary>
        public SNSPrivacyType SNSPrivacyType
        {
            get { return _SNSPrivacyType; }
            set
            {
                if (_SNSPrivacyType == value)
                {
                    return;
                }
                _SNSPrivacyType = value;
                RaisePropertyChanged("SNSPrivacyType");
            }
        }
        #endregion
        
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SNSUploadWindowViewModel()
        {
            // サイズ変更をWindows7の場合は無効
            IsSNSSizeEnable = CommonUtil.IsWin8OrMore();
        }
        #endregion
    }
}
