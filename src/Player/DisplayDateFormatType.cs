/*
 * Date display order choices: Unknown is zero, then 1 and 2.
 */
namespace GartaVia.Player
{
    public enum DisplayDateFormatType
    {
        Unknown = 0,
        DisplayDateFormatYmd,
        DisplayDateFormatMdy
    }
}
