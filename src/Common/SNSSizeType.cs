/*
 * Output size choice; SNSUploadAction maps SizeHD to 1920x960 and Size4K to 3840x1920.
 */
namespace GartaVia.Common
{
    public enum SNSSizeType
    {
        SizeHD = 1,
        Size4K = 2,
    }
}
