/*
 * Multiplayer packet kinds numbered from 1, so 0 names no packet.
 */
namespace PriveLio.MultiPlayer
{
    public enum PACKET
    {
        READY = 1,
        PLAY = 2,
        FIN = 3,
        REQFIN = 4,
        REMATCH = 5,
    }
}
