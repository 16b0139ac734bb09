/*
 * Root folder choices, with NONE as the -1 sentinel.
 */
namespace GartaVia.Common
{
    public enum DisplayRootFolder
    {
        NONE       = -1,
        DESKTOP    = 0,
        MYCOMPUTER = 1,
    }
}
