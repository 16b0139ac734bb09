/*
 * Maps a clicked speed-unit menu item, Kph or Mph, to a DisplaySpeedFormatType by its header text
 * and passes the result to UserSettings.
 */
using GartaVia.Player;
using GartaVia.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
	class DisplaySpeedFormatTypeChangeAction : TriggerAction<DependencyObject>
	{
		protected override void Invoke(object parameter)
		{
			var param = (RoutedEventArgs)parameter;
			var item = (MenuItem)param.OriginalSource;
			var header = (string)item.Header;
			// Unknown is never passed on, because a header matching neither resource string
			// returns first.
			var displaySpeedFormatSetting = DisplaySpeedFormatType.Unknown;
			if (header == Languages.MenuDisplaySpeedFormatKph)
			{
				displaySpeedFormatSetting = DisplaySpeedFormatType.DisplaySpeedFormatKph;
			}
			else if (header == Languages.MenuDisplaySpeedFormatMph)
			{
				displaySpeedFormatSetting = DisplaySpeedFormatType.DisplaySpeedFormatMph;
			}
			else
			{
				return;
			}
			UserSettings.SetDisplaySpeedFormat(displaySpeedFormatSetting);
		}
	}
}
