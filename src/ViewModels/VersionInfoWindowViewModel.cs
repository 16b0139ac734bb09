/*
 * Supplies the application name and formatted version to an about window, reading both from
 * ApplicationInfoRepository once, when the view model is constructed.
 */
using GartaVia.Common.Commands;
using GartaVia.Models.Repository;
using GartaVia.Properties;
using GartaVia.Views;
using System;
using System.Windows;

namespace GartaVia.ViewModels
{
    /// <summary>
    /// 「D-Action360について」ウィンドウのViewModel
    /// </summary>
    class VersionInfoWindowViewModel : ViewModelBase
    {
        #region 変数
        private string _ApplicationName;
        private string _Version;
        #endregion
        #region プロパティ
        /// <summary>
        /// アプリケーション名
        /// </summary>
        public string ApplicationName
        {
            get { return _ApplicationName; }
            set
            {
                // Returning early on an unchanged value means that assigning the same string again
                // raises no PropertyChanged event.
                if (_ApplicationName == value)
                {
                    return;
                }
                _ApplicationName = value;
                RaisePropertyChanged("ApplicationName");
            }
        }

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version
        {
            get { return _Version; }
            set
            {
                if (_Version == value)
                {
                    return;
                }
                _Version = value;
                RaisePropertyChanged("Version");
            }
        }
        #endregion

        #region コンストラクタ

        // コンストラクタ
        public VersionInfoWindowViewModel()
        {
            // These values are read only here, and nothing in this class refreshes them later, so
            // the window shows what the repository returned at construction time.
            ApplicationName = ApplicationInfoRepository.Name();
            Version = ApplicationInfoRepository.GetParsedVersion();
        }

        #endregion
    }
}
