/*
 * Camera orientation; SNSUploadAction maps Downward to invertPanoField 1, others 0.
 */
namespace GartaVia.Common
{
    public enum CameraDirectionType
    {
        Downward = 1,
        Upward   = 2,
    }
}
