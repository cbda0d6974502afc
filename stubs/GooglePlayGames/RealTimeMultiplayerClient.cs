// Stand-in for Google Play Games plugin for Unity: the real-time multiplayer client; no player is signed in, so no room is ever created.
using System.Collections.Generic;
using Stubs.Services;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    internal class RealTimeMultiplayerClient : IRealTimeMultiplayerClient
    {
        // Nothing signs a player in (the game never authenticates), so the service refuses the room
        // and tells the listener on a later frame, as it does for a player who is not signed in.
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Debug.Log("GooglePlayGames: RealTime.CreateQuickGame(" + minOpponents + ", " + maxOpponents + ", " + variant + ") refused: no player is signed in");
            ServiceCallbacks.Post(() => listener.OnRoomConnected(false));
        }

        public List<Participant> GetConnectedParticipants()
        {
            return new List<Participant>();
        }

        public Participant GetSelf()
        {
            return null;
        }

        public bool IsRoomConnected()
        {
            return false;
        }

        public void LeaveRoom()
        {
            Debug.Log("GooglePlayGames: RealTime.LeaveRoom(): not in a room");
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Debug.Log("GooglePlayGames: RealTime.SendMessageToAll(" + reliable + ", " + data.Length + " bytes) dropped: not in a room");
        }
    }
}
