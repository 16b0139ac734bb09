/*
 * Speed unit choices: Unknown is zero, kph is 1 and mph is 2.
 */
namespace GartaVia.Player
{
    public enum DisplaySpeedFormatType
    {
        Unknown = 0,
        DisplaySpeedFormatKph = 1,
        DisplaySpeedFormatMph,
    }
}
