/*
 * Starts the WPF application as a single instance. At startup it decides whether a folder passed
 * on the command line should become the last selected folder. Main holds a named semaphore for the
 * whole run, so a second launch exits at once. Application_Startup reads the "/path" argument and
 * needs two more checks to pass. A USB hub with the expected VID and PID must be present, and the
 * path must be a logical disk on a USB disk whose PNP ID carries the expected vendor and product
 * fields. Only then does it ask the user and store or clear the setting through
 * Common.UserSettings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Management;


namespace GartaVia
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        //本体のVIDとPID

        private const string VENDER_ID_PREFIX = "VID_";
        /// <summary>
        /// IsDactionConnected matches these prefixes and values inside Win32_USBHub DeviceID
        /// strings; each value's length sets how many characters are cut after its prefix.
        /// </summary>
        private const string PRODUCT_ID_PREFIX = "PID_";
        private const string VENDER_ID = "2DE9";
        private const string PRODUCT_ID = "0BB8";

        //耐熱モデルのVIDとPID
        private const string PHYSICAL_VENDER_ID_PREFIX = "VEN_";
        /// <summary>
        /// IsDactionConnectedToDrive matches these inside a USB disk drive's PNPDeviceID; the
        /// values are 8 and 12 characters long, which fixes how much text is compared after VEN_
        /// and PROD_.
        /// </summary>
        private const string PHYSICAL_PRODUCT_ID_PREFIX = "PROD_";
        private const string PHYSICAL_VENDER_ID = "FENVONIX";
        private const string PHYSICAL_PRODUCT_ID = "D'ACTION_360";



        /// <summary>
        /// Main runs the instance check before the App is constructed, so a second process never
        /// builds any UI.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            //多重起動防止
            bool createdNew;

            // セマフォ -> クローズ、スコープを抜けるまで保持
            using (new Semaphore(1, 1, "jp.co.fenvonix.GartaVia", out createdNew)) 
            {
                // 既に起動している場合、登録終了。
                if (!createdNew) { return; }

                // Run blocks until the application shuts down, so the using block keeps the
                // semaphore open for the whole session, and any later launch sees createdNew false
                // and returns.
                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
        }

        /// <summary>
        /// 起動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //パラメーターがあるか探す
            string selectedPath = "";
            // Every argument is scanned, so if "/path" appears more than once the last value wins;
            // surrounding double quotes are removed, so /path "E:" yields E:.
            for(int i = 0; i != e.Args.Length; i++)
            {
                if(e.Args[i] == "/path")
                {
                    selectedPath = e.Args[i + 1].Trim('"');
                }
            }

            // The checks short-circuit, so WMI is queried only when a path was given, and any
            // failing check returns without touching the stored setting. The drive check compares
            // selectedPath with a logical disk DeviceID such as "E:", so only a bare drive
            // designator of that form can match.
            if (String.IsNullOrEmpty(selectedPath) || !IsDactionConnected() || !IsDactionConnectedToDrive(selectedPath))
            {
                return;
            }

            // Yes stores the path as the last selected folder; No stores null, clearing any
            // earlier choice.
            if(MessageBox.Show(GartaVia.Properties.Languages.OpenWithDactionStorageMessage,"Information", MessageBoxButton.YesNo, MessageBoxImage.Information)== MessageBoxResult.Yes)
            {
                Common.UserSettings.SetLastSelectedFolderPath(selectedPath);
            }
            else
            {
                Common.UserSettings.SetLastSelectedFolderPath(null);
            }            
        }

        /// <summary>
        /// Returns true as soon as any USB hub's DeviceID carries both expected IDs. For
        /// USB\VID_2DE9&amp;PID_0BB8\..., the four characters after "VID_" are 2DE9 and the four
        /// after "PID_" are 0BB8, so it matches. Hubs with no DeviceID or lacking either prefix are
        /// skipped.
        /// </summary>
        private bool IsDactionConnected()
        {
            ManagementObjectSearcher moSearch = new ManagementObjectSearcher("select * from win32_usbhub");
            ManagementObjectCollection moCollection = moSearch.Get();

            foreach (ManagementObject c in moCollection)
            {
                string deviceId = c["deviceid"] as string;

                if (deviceId != null)
                {
                    int index = deviceId.IndexOf(VENDER_ID_PREFIX);

                    if (index != -1)
                    {
                        string vid = deviceId.Substring(index + VENDER_ID_PREFIX.Length, VENDER_ID.Length);

                        index = deviceId.IndexOf(PRODUCT_ID_PREFIX);

                        if (index != -1)
                        {
                            string pid = deviceId.Substring(index + PRODUCT_ID_PREFIX.Length, PRODUCT_ID.Length);

                            if (vid == VENDER_ID && pid == PRODUCT_ID)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private bool IsDactionConnectedToDrive(string letter)
        {
            // Walks each USB disk drive down to its logical disks through ASSOCIATORS OF queries:
            // drive to partitions, then partition to logical disks. One searcher is reused by
            // swapping its QueryString, and each collection is fetched before the query text
            // changes again.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive Where InterfaceType='USB'");        

            foreach (ManagementObject drive in searcher.Get())
            {
                string deviceId = drive.GetPropertyValue("DeviceID").ToString();

                searcher.Query.QueryString = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceId + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
               ManagementObjectCollection partitions = searcher.Get();

               if (partitions.Count == 0)
               {
                   continue;
               }
                foreach (ManagementObject partition in partitions)
                {
                    string partitionId = partition.GetPropertyValue("DeviceID").ToString();

                    searcher.Query.QueryString = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partitionId + "'} WHERE AssocClass = Win32_LogicalDiskToPartition";
                    ManagementObjectCollection logicalDisks = searcher.Get();

                    if (logicalDisks.Count == 0)
                    {
                        continue;
                    }

                    foreach (ManagementObject logicalDisk in logicalDisks)
                    {
                        string logicalDiskId = logicalDisk.GetPropertyValue("DeviceID").ToString();
                        string pnpDeviceId = drive.GetPropertyValue("PNPDeviceID").ToString();

                        // A logical disk counts only when its DeviceID equals the given letter
                        // exactly. The vendor and product fields are then cut from the parent
                        // drive's PNPDeviceID, taking as many characters after VEN_ and PROD_ as
                        // the expected values are long.
                        if (logicalDiskId == letter)
                        {
                            int index = pnpDeviceId.IndexOf(PHYSICAL_VENDER_ID_PREFIX);

                            if (index != -1)
                            {
                                string vid = pnpDeviceId.Substring(index + PHYSICAL_VENDER_ID_PREFIX.Length, PHYSICAL_VENDER_ID.Length);

                                index = pnpDeviceId.IndexOf(PHYSICAL_PRODUCT_ID_PREFIX);

                                if (index != -1)
                                {
                                    string pid = pnpDeviceId.Substring(index + PHYSICAL_PRODUCT_ID_PREFIX.Length, PHYSICAL_PRODUCT_ID.Length);

                                    if (vid == PHYSICAL_VENDER_ID && pid == PHYSICAL_PRODUCT_ID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no USB drive owning that logical disk had both matching fields,
            // including when no USB drives exist.
            return false;
        }
    }
}
