/*
 * Shows the WinForms folder browser through the WPF CommonDialog API, copying the public
 * properties into it and the chosen folder back into SelectedPath. After a folder is picked, a
 * Yes/No confirmation appears if a previously saved folder path still exists, and answering No
 * cancels the selection.
 */
using System;
using GartaVia.Properties;

namespace GartaVia.Common.Dialog
{
    class OpenFolderDialog : Microsoft.Win32.CommonDialog
    {
        #region public Properties

        public string Description { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }
        public string SelectedPath { get; set; }
        public bool ShowNewFolderButton { get; set; }

        #endregion

        #region constructor

        public OpenFolderDialog()
        {
            Reset();
        }

        #endregion

        #region public method

        /// <summary>
        /// Called by the constructor. A root-folder setting of 1 starts browsing at My Computer,
        /// and any other value starts at the desktop.
        /// </summary>
        public override void Reset()
        {
            Description = string.Empty;
            if(UserSettings.GetRootFolderShowFlg() == 1)
            {
                RootFolder = Environment.SpecialFolder.MyComputer;
            }
            else
            {
                RootFolder = Environment.SpecialFolder.Desktop;
            }
            SelectedPath = string.Empty;
            ShowNewFolderButton = true;
        }

        #endregion

        #region private method

        /// <summary>
        /// CommonDialog.ShowDialog calls this with the owner handle. Returning true means a folder
        /// was accepted and SelectedPath now holds it.
        /// </summary>
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using(var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = Description;
                fbd.RootFolder = RootFolder;
                fbd.SelectedPath = SelectedPath;
                fbd.ShowNewFolderButton = ShowNewFolderButton;
                if(fbd.ShowDialog(new Win32Window(hwndOwner)) != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                string lastSelectedFolderPath = UserSettings.GetLastSelectedFolderPath();
                // If no path is stored, or the stored path no longer exists on disk, the selection
                // is accepted without asking.
                if(string.IsNullOrEmpty(lastSelectedFolderPath) || !System.IO.Directory.Exists(lastSelectedFolderPath))
                {
                    SelectedPath = fbd.SelectedPath;
                    return true;
                }

                // SelectedPath changes only after Yes, so No keeps its previous value.
                if(System.Windows.MessageBox.Show(Languages.ConfirmClearTitlesMessage, "Information", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.No)
                {
                    return false;
                }
                
                SelectedPath = fbd.SelectedPath;
                return true;
            }
        }

        #endregion

        #region Win32Window class

        /// <summary>
        /// Wraps a raw window handle in the IWin32Window interface that WinForms dialogs take as
        /// their owner.
        /// </summary>
        public class Win32Window : System.Windows.Forms.IWin32Window
        {
            #region private field

            private IntPtr _Handle;

            #endregion

            #region public method

            public Win32Window(IntPtr handle)
            {
                _Handle = handle;
            }

            #endregion
            
            #region public Properties

            public IntPtr Handle
            {
                get
                {
                    return _Handle;
                }
            }

            #endregion
        }

        #endregion
    }
}
