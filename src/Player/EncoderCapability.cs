/*
 * Flags for canEncode4K and canEncodeFHD; both are false in a default struct.
 */
namespace GartaVia.Player
{
    public struct EncoderCapability
    {
        public bool canEncode4K;
        public bool canEncodeFHD;
    }
}
