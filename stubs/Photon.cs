// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime): no network, only the local client's
// connection, and master client when it created the room, not when it joined. Not the real library.
using System.Runtime.CompilerServices;

namespace Photon.Realtime
{
    public class Player
    {
        public bool IsMasterClient { get; internal set; }
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool IsConnected { get; private set; }
        public static Photon.Realtime.Player LocalPlayer { get; } = new Photon.Realtime.Player();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CreateRoom(string roomName)
        {
            IsConnected = true;
            LocalPlayer.IsMasterClient = true;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool JoinRoom(string roomName)
        {
            IsConnected = true;
            LocalPlayer.IsMasterClient = false;
            return true;
        }
    }
}
