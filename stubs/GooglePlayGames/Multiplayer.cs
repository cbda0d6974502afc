// Stand-in for Google Play Games plugin for Unity: the real-time multiplayer API (client, listener, participant, invitation).
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        bool IsRoomConnected();
        void LeaveRoom();
        void SendMessageToAll(bool reliable, byte[] data);
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public class Participant
    {
        /// <summary>
        /// Never set, so always null here, unlike the plugin's participants.
        /// </summary>
        public string DisplayName { get; }
        public string ParticipantId { get; }
    }

    public class Invitation
    {
    }
}
