/*
 * Reads application resources. Localized strings and objects come from two embedded resource
 * tables via ResourceManager; images are loaded as BitmapImage from a relative URI under
 * /Resources/.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Media.Imaging;

namespace GartaVia.Common
{
    /// <summary>
    /// リソースにアクセスするクラス
    /// </summary>
    class ResourceUtil
    {
        /// <summary>
        /// 言語リソースから文字列を取得する
        /// </summary>
        public static string GetLanguagesResource(string name)
        {
            // A new ResourceManager is built on every call. The string is looked up for the
            // current UI culture, and a missing name returns null.
            var resources = new ResourceManager(
                   "GartaVia.Properties.Languages",
                   Assembly.GetExecutingAssembly());
            return resources.GetString(name);
        }

        /// <summary>
        /// Resourceから指定したリソースを取得する
        /// </summary>
        public static object GetResourcesResource(string name)
        {
            var resources = new ResourceManager(
                "GartaVia.Properties.Resources", 
                Assembly.GetExecutingAssembly());
            return resources.GetObject(name);
        }

        /// <summary>
        ///　ビットマップイメージをResourceから取得する
        /// </summary>
        public static BitmapImage GetBitmapResource(string name)
        {
            // The name is appended as given, so it must include its extension and any subfolder;
            // the URI is resolved relative to the application.
            var uri = new Uri(@"/Resources/" + name, UriKind.Relative);
            return new BitmapImage(uri);
        }
    }
}
