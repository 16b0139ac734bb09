/*
 * Target service; SNSUploadAction maps message codes 1 and 2 onto FACEBOOK and YOUTUBE.
 */
namespace GartaVia.Common
{
    public enum SNSType
    {
        FACEBOOK = 0,
        YOUTUBE  = 1,
        NONE     = 2,
    }
}
