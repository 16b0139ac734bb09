/*
 * Builds paths for temporary movie files under a tmp folder beneath the roaming application data
 * folder. The folder is named after the assembly and is created on demand before each path is
 * returned.
 */
using System;
using System.Reflection;

namespace GartaVia.Common
{
    class FilePathUtil
    {
        private static string AppName = Assembly.GetExecutingAssembly().GetName().Name;
        private static string TmpDirName = "tmp";

        private static string GetAppDirPath()
        {
            // Unlike CommonUtil, this uses the roaming ApplicationData folder, not
            // LocalApplicationData.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName);
        }

        /// <summary>
        /// 一時フォルダのパスを取得する
        /// </summary>
        public static string GetTmpDirectoryPath()
        {
            string tmpPath = System.IO.Path.Combine(GetAppDirPath(), TmpDirName);
            if (!System.IO.Directory.Exists(tmpPath))
            {
                System.IO.Directory.CreateDirectory(tmpPath);
            }
            return tmpPath;
        }

        /// <summary>
        /// 一時フォルダのMOVファイルパスを作成する
        /// </summary>
        public static string GetTmpFilePath()
        {
            // yyyyMMddHHmmssfffを利用
            string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // Names come from local time to the millisecond, so two calls within the same
            // millisecond return the same path.
            return System.IO.Path.Combine(GetTmpDirectoryPath(), fileName + ".mov");
        }
    }
}
