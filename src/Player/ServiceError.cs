/*
 * Service result codes: zero means no error and negative values mean failures.
 */
namespace GartaVia.Player
{
    public enum ServiceError
    {
        NoError = 0,
        MediaFoundationError = -2,
        CodecError = -3
    }
}
