/*
 * Reports the app's display name and its own assembly version.
 */
using GartaVia.Common;
using System;
using System.Reflection;

namespace GartaVia.Models.Repository
{
    public class ApplicationInfoRepository
    {
        public static string Name()
        {
            return ResourceUtil.GetLanguagesResource("AppName").ToString();
        }

        public static int Version()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            // Uses the packing that VersionInfo.GetParsedVersion reverses. For example, version
            // 1.2.3 gives 10000 + 200 + 3 = 10203.
            return version.Major * 10000 + version.Minor * 100 + version.Build;
        }

        public static string GetParsedVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }
    }
}
