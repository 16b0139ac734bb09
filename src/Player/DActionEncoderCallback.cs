/*
 * Receives an encoder's progress reports and its final success or failure result.
 */
namespace GartaVia.Player
{
    public interface DActionEncoderCallback
    {
        void DActionEncoderCallbackProgress(DActionEncoder encoder, float progress);
        void DActionEncoderCallbackResult(DActionEncoder encoder, bool success);
    }
}
