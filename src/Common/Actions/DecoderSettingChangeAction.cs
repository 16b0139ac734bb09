/*
 * Turns a clicked decoder menu item into a stored decoder setting. The item's header text is
 * compared with localized resource strings, and the matching DecoderSettingType is chosen. Its
 * integer value is then written to the application settings and saved at once.
 */
using GartaVia.Player;
using GartaVia.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
	class DecoderSettingChangeAction : TriggerAction<DependencyObject>
	{
		protected override void Invoke(object parameter)
		{
			var param = (RoutedEventArgs)parameter;
			var item = (MenuItem)param.OriginalSource;
			var header = (string)item.Header;
			// This initial value is never read: it is either overwritten by a match, or an
			// unmatched header returns before anything is saved.
			var decoderSetting = DecoderSettingType.DecoderSetting720;
			if (header == Languages.FileDecoderSetting720)
			{
				decoderSetting = DecoderSettingType.DecoderSetting720;
			}
			else if (header == Languages.FileDecoderSetting1080)
			{
				decoderSetting = DecoderSettingType.DecoderSetting1080;
			}
            else if (header == Languages.FileDecoderSetting1440)
            {
                decoderSetting = DecoderSettingType.DecoderSetting1440;
            }
            else if (header == Languages.FileDecoderSetting2160)
            {
                decoderSetting = DecoderSettingType.DecoderSetting2160;
            }
            else if (header == Languages.FileDecoderSetting2880)
            {
                decoderSetting = DecoderSettingType.DecoderSetting2880;
            }
            else
			{
				return;
			}
			Settings.Default.DecoderSetting = (int)decoderSetting;
            Settings.Default.Save();
		}
	}
}
