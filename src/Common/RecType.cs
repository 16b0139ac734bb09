/*
 * Recording kinds numbered from zero, with NONE as -1.
 */
namespace GartaVia.Common
{
    public enum RecType
    {
        NONE    = -1,
        GENERAL = 0,
        CRASH   = 1,
        PARKING = 2,
        MANUAL  = 3,
        GPS     = 4,
    }
}
