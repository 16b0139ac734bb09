/*
 * Maps a clicked date-format menu item to a DisplayDateFormatType by comparing its header with
 * localized strings, then hands the choice to UserSettings; a header matching neither string
 * changes nothing.
 */
using GartaVia.Player;
using GartaVia.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
	class DisplayDateFormatTypeChangeAction : TriggerAction<DependencyObject>
	{
		protected override void Invoke(object parameter)
		{
			// The casts require a routed event raised by a MenuItem whose Header is a string; any
			// other source throws InvalidCastException.
			var param = (RoutedEventArgs)parameter;
			var item = (MenuItem)param.OriginalSource;
			var header = (string)item.Header;
			var displayDateFormatSetting = DisplayDateFormatType.Unknown;
			if (header == Languages.MenuDisplayDateFormatYmd)
			{
				displayDateFormatSetting = DisplayDateFormatType.DisplayDateFormatYmd;
			}
			else if (header == Languages.MenuDisplayDateFormatMdy)
			{
				displayDateFormatSetting = DisplayDateFormatType.DisplayDateFormatMdy;
			}
			else
			{
				return;
			}
			UserSettings.SetDisplayDateFormat(displayDateFormatSetting);
		}
	}
}
