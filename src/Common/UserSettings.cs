/*
 * Static accessors over Settings.Default for per-user values: last selected folder, two account
 * names, a version-change flag, date and speed display formats, and the root folder display value.
 * Every setter saves the whole settings store at once. Both format getters resolve an unset
 * (Unknown) value from the UI culture and save it, so the first read fixes the choice for later
 * runs.
 */
using GartaVia.Player;
using GartaVia.Properties;
using System;
using System.Globalization;

namespace GartaVia.Common
{
    /// <summary>
    /// ユーザーごとの設定情報を保存するクラス
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// 最後に選択したフォルダパスを入れる
        /// </summary>
        /// <param name="value">パス</param>
        public static void SetLastSelectedFolderPath(string value)
        {
            // Null and empty paths are stored as given, and the save happens on every call.
            Settings.Default.LastSelectedFolderPath = value;
            Settings.Default.Save(); // ユーザー設定を保存
        }
        /// <summary>
        /// 最後に選択したフォルダパスを呼び出す
        /// </summary>
        public static string GetLastSelectedFolderPath()
        {
            return Settings.Default.LastSelectedFolderPath;
        }

        /// <summary>
        /// アカウント名 youtube
        /// </summary>
        /// <param name="value">アカウント名</param>
        public static void SetYoutubeAccountName(string value)
        {
            // The account name is stored unchecked, including null or empty values.
            Settings.Default.YoutubeAccountName = value;
            Settings.Default.Save(); // ユーザー設定を保存
        }

        /// <summary>
        /// アカウント名 youtube
        /// </summary>
        /// <returns>アカウント名の値</returns>
        public static string GetYoutubeAccountName()
        {
            return Settings.Default.YoutubeAccountName;
        }

        /// <summary>
        /// アカウント名 Facebook
        /// </summary>
        /// <param name="value">アカウント名</param>
        public static void SetFacebookAccountName(string value)
        {
            Settings.Default.FacebookAccountName = value;
            Settings.Default.Save(); // ユーザー設定を保存
        }

        /// <summary>
        /// アカウント名 Facebook
        /// </summary>
        /// <returns>アカウント名の値</returns>
        public static string GetFacebookAccountName()
        {
            return Settings.Default.FacebookAccountName;
        }

        /// <summary>
        /// アプリのバージョン変更フラグが未設定かどうか
        /// </summary>
        public static bool IsAppVersionChanged()
        {
            // True means the stored flag is still 0, that is, SetAppVersionChangedFlg has not yet
            // stored 1 in this settings store.
            return Settings.Default.IsAppVersionChanged == 0;
        }

        /// <summary>
        /// アプリのバージョン変更フラグを設定する
        /// </summary>
        public static void SetAppVersionChangedFlg()
        {
            Settings.Default.IsAppVersionChanged = 1;
            Settings.Default.Save(); // ユーザー設定を保存
        }

        /// <summary>
        /// 保存されてる日付の表示形式 日本語は年月日、英語は月日年
        /// </summary>
        /// <returns>年月日MDY 形式</returns>
        public static DisplayDateFormatType GetDisplayDateFormat()
        {
            // The stored int is cast straight to the enum. Any value other than Unknown is
            // returned as is, even one the enum does not define.
            DisplayDateFormatType dateFormat = (DisplayDateFormatType)Settings.Default.DisplayDateFormatType;

            if (dateFormat == DisplayDateFormatType.Unknown)
            {
                // 初期値(なし)の場合は言語リソースから言語を判定して決定する。(日:年月日)
                CultureInfo Culture = CultureInfo.CurrentUICulture;
                dateFormat = DisplayDateFormatType.DisplayDateFormatMdy;
                // The culture name is upper-cased before comparing, so ja-JP matches and gives
                // year-month-day. A null culture also gives year-month-day. A neutral ja culture
                // or any other culture, such as en-US, keeps month-day-year.
                if ((Culture == null) || ("JA-JP".Equals(Culture.Name.ToUpper())))
                {
                    dateFormat = DisplayDateFormatType.DisplayDateFormatYmd;
                }
                // 判定した形式を保存しておく
                SetDisplayDateFormat(dateFormat);
            }

            return dateFormat;
        }

        /// <summary>
        /// Stores the enum as its int. Storing Unknown makes the next GetDisplayDateFormat resolve
        /// from the culture again.
        /// </summary>
        public static void SetDisplayDateFormat(DisplayDateFormatType formatType)
        {
            Settings.Default.DisplayDateFormatType = (int)formatType;
            Settings.Default.Save(); // ユーザー設定を保存
        }

        /// <summary>
        /// 速度表示形式設定値(設定初期値の場合は言語リソースから判定)
        /// </summary>
        /// <returns>DisplaySpeedFormatType</returns>
        public static DisplaySpeedFormatType GetDisplaySpeedFormat()
        {
            // Resolved the same way as the date format. If Unknown is stored, ja-JP or a null
            // culture gives km/h and any other culture gives mph, and the result is saved.
            DisplaySpeedFormatType displayFormat = (DisplaySpeedFormatType)Settings.Default.DisplaySpeedFormatType;
            if(displayFormat == DisplaySpeedFormatType.Unknown)
            {
                // 初期値(なし)の場合は言語リソースから言語を判定して決定する。(日:km/h)
                CultureInfo Culture = CultureInfo.CurrentUICulture;
                displayFormat = DisplaySpeedFormatType.DisplaySpeedFormatMph;
                if ((Culture == null) || ("JA-JP".Equals(Culture.Name.ToUpper())) )
                {
                    displayFormat = DisplaySpeedFormatType.DisplaySpeedFormatKph;
                }
                // 判定した形式を保存しておく
                SetDisplaySpeedFormat(displayFormat);
            }

            return displayFormat;
        }

        /// <summary>
        /// Stores the enum as its int; storing Unknown makes the next read resolve from the culture
        /// again.
        /// </summary>
        public static void SetDisplaySpeedFormat(DisplaySpeedFormatType formatType)
        {
            Settings.Default.DisplaySpeedFormatType = (int)formatType;
            Settings.Default.Save(); // ユーザー設定を保存
        }


        /// <summary>
        /// 表示上限を設定
        /// </summary>
        /// <param name="value">表示上限の設定値</param>
        public static void SetRootFolderShowFlg(int value)
        {
            // The int is stored without range checks, and GetRootFolderShowFlg returns it
            // unchanged.
            Settings.Default.DisplayRootFolder = value;
            Settings.Default.Save(); // ユーザー設定を保存
        }
        public static int GetRootFolderShowFlg()
        {
            return Settings.Default.DisplayRootFolder;
        }
    }
}
