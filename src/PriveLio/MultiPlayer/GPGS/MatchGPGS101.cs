using System;
using System.Collections.Generic;
using System.Linq;

#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

using PriveLio.Diagnostics;

namespace PriveLio.MultiPlayer.GPGS
{
    public class MatchGPGS101 : MatchImplBase, RealTimeMultiplayerListener
    {
        int gameVariant = 0;

        protected override void OpenImpl(int _gameVariant, Action<bool> callback)
        {
             if(PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
            {
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
            }

            PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, (uint)_gameVariant, this);
        }
        
        protected override void CloseImpl(bool opponent)
        {
            Debugger.Log("MatchGPGS101.CloseImpl called");
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }

        protected override void SendInternalImpl(byte cmd, object msg)
        {
            byte[] bytes = ObjectToByteArray(cmd, msg);

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, bytes);
        }

        private void OnAuthenticated(bool success)
        {
            Debugger.Log("MatchGPGS101.OnAuthenticated : " + success.ToString());
            Debugger.Assert(State == STATE.OPEN, "MatchGPGS101.OnAuthenticated state:" + State);


            if (success)
            {
                PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, (uint)gameVariant, this);
            }
            else
            {
                OnOpenInternal(success);
            }
        }

        public void OnRoomSetupProgress(float percent)
        {
            Debugger.Log("MatchGPGS101.OnRoomSetupProgress : " + percent);
        }

        public void OnRoomConnected(bool success)
        {
            Debugger.Log("MatchGPGS101.OnRoomConnected : " + success.ToString());
            
			if (State != STATE.OPEN)
				return;

            if (success)
            {
                List<Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            

                Match.Me = new Match.User();
                Match.Opponent = new Match.User();

               Debugger.Assert(participants.Count == 2, 
                    "MatchGPGS101.OnRoomConencted participant length not 2: " + participants.Count);

                // setup opponent
                if (participants[0].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId)
                {
                    Match.IsMaster = true;
                }
                else if (participants[1].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId)
                {
                    Match.IsMaster = false;
                }
                else
                {
                    Participant self = PlayGamesPlatform.Instance.RealTime.GetSelf();
                    Debugger.Assert(false, "MatchGPGS101.OnRoomConencted any match " 
                        + self.ParticipantId 
                        + "," + participants[0].ParticipantId
                        + "," + participants[1].ParticipantId);
                }
                Debugger.Log("MatchGPGS101.OnRoomConencted IsMaster set : " + Match.IsMaster.ToString());

            }
                OnOpenInternal(success);
        }

        public void OnLeftRoom()
        {
            Debugger.Log("MatchGPGS101.OnLeftRoom");

            if (State != STATE.NONE)
            {
                Platform.SafeCallback(Close, false);
            }
        }

        public void OnParticipantLeft(Participant participant)
        {
            Debugger.Log("MatchGPGS101.OnParticipantLeft : " + participant.DisplayName);
            Close(true);
        }

        public void OnPeersConnected(string[] participantIds)
        {
            Debugger.Log("MatchGPGS101.OnPeersConnected : " + participantIds.Length);
        }

        public void OnPeersDisconnected(string[] participantIds)
        {
            Debugger.Log("MatchGPGS101.OnPeersDisconnected : " + participantIds.Length);
            Close(true);
        }

        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
            byte cmd = data[0];
            object packet = ByteArrayToObject(data, 1);

            Debugger.Log("MatchGPGS101.OnRealTimeMessageReceived : cmd(" + cmd 
                + ") isReliable(" + isReliable.ToString()
                + ") senderId(" + senderId + ") dateLen(" + data.Length + ")");

            OnRecvInternal(cmd, packet);
            


        }

        public MatchGPGS101()
        {
        }
    }
}
#endif
