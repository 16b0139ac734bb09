/*
 * Chooses the DisplayRootFolder value DESKTOP or MYCOMPUTER from the clicked menu item's header
 * text and passes it to UserSettings as an integer. An unrecognized header returns without storing
 * anything.
 */
using GartaVia.Player;
using GartaVia.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    class DisplayRootFolderChange : TriggerAction<DependencyObject>
    {
        protected override void Invoke(object parameter)
        {
            var param = (RoutedEventArgs)parameter;
            var item = (MenuItem)param.OriginalSource;
            var header = (string)item.Header;
            // NONE is never stored, because it survives only on the path that returns early.
            var displayRootFolderSetting = DisplayRootFolder.NONE;
            if (header == Languages.MenuDisplayRootFolderDesktop)
            {
                displayRootFolderSetting = DisplayRootFolder.DESKTOP;
            }
            else if (header == Languages.MenuDisplayRootFolderMyComputer)
            {
                displayRootFolderSetting = DisplayRootFolder.MYCOMPUTER;
            }
            else
            {
                return;
            }
            UserSettings.SetRootFolderShowFlg((int)displayRootFolderSetting);
        }
    }
}
