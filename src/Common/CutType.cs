/*
 * Cut modes: NONE is zero, and the four cuts are numbered 1 to 4.
 */
namespace GartaVia.Common
{
    public enum CutType
    {
        NONE        = 0,
        OriginalCut = 1,
        TwinCut     = 2,
        PanoramaCut = 3,
        AngleCut    = 4
    }
}
