/*
 * Static helpers for the WPF shell. One creates and returns the per-user settings folder. One
 * tests whether the primary screen can hold the main window at its configured size. One reports
 * whether the OS version is at least 6.2.
 */
using System;
using System.Reflection;
using System.Windows;
using GartaVia.Properties;

namespace GartaVia.Common
{
    public class CommonUtil
    {
        /// <summary>
        /// アプリケーションディレクトリのパスを取得する
        /// （ユーザー毎の設定ファイル保存先）
        /// </summary>
        public static string GetAppDirectoryPath()
        {
            // The folder is named after the executing assembly, sits under the per-user local
            // (non-roaming) application data folder, and is created on the first call if missing.
            string productName = Assembly.GetExecutingAssembly().GetName().Name;
            string appDir = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
            if (!System.IO.Directory.Exists(appDir))
            {
                System.IO.Directory.CreateDirectory(appDir);
            }
            return appDir;
        }

        /// <summary>
        ///  画面解像度チェック
        /// </summary>
        /// <returns>boolean</returns>
        public static bool CheckScreenSize()
        {
            // Phase2機能の有効無効で必要なウィンドウ幅が異なるので
            // それにあわせてチェックするサイズを変える
            bool hasPhase2 = Settings.Default.EnablePhase2Controls;
            int width = Settings.Default.MainWindowWidthNarrow;
            int height = Settings.Default.MainWindowHeight;
            if (hasPhase2)
            {
                width = Settings.Default.MainWindowWidthWide;
            }

            // Only the primary screen is measured, and either dimension falling short returns
            // false.
            if (SystemParameters.PrimaryScreenWidth < width ||
                SystemParameters.PrimaryScreenHeight < height)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WindowsTouch利用できるバージョンかどうか取得する
        /// </summary>
        public static bool IsWin8OrMore()
        {
            OperatingSystem os = System.Environment.OSVersion;
            // Version 6.2 is Windows 8, so 6.2 and above, or any major version over 6, returns
            // true.
            if ((os.Version.Major > 6) || ((os.Version.Major == 6) && (os.Version.Minor >= 2)))
            {
                return true;
            }
            return false;
        }


    }
}
