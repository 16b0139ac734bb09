/*
 * Decoder settings numbered from 1, each value one higher than the previous.
 */
namespace GartaVia.Player
{
    public enum DecoderSettingType
    {
        DecoderSetting720 = 1,
        DecoderSetting1080,
        DecoderSetting1440,
        DecoderSetting2160,
        DecoderSetting2880,
    }
}
