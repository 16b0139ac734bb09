/*
 * Player lifecycle states numbered from zero, from Closed first to Closing last.
 */
namespace GartaVia.Player
{
    public enum PlayerStatus
    {
        Closed = 0,
        Ready,
        OpenPending,
        Opened,
        Started,
        Paused,
        Stopped,
        Closing,
    }
}
