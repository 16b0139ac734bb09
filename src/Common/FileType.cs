/*
 * Media kinds, MOVIE or PICTURE, with NONE as -1.
 */
namespace GartaVia.Common
{
    public enum FileType
    {
        NONE    = -1,
        MOVIE   = 0,
        PICTURE = 1,
    }
}
