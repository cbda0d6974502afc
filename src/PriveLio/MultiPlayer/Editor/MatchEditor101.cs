/*
 * Simulates a match without any network. Opening succeeds one second later with this side as
 * master. Every packet sent, except FIN, comes back one second later as if the opponent had sent
 * it.
 */
using System;
using PriveLio.Diagnostics;

namespace PriveLio.MultiPlayer.Editor
{
    public class MatchEditor101 : MatchImplBase
    {
        protected override void OpenImpl(int _gameVariant, Action<bool> callback)
        {
            UnityEngine.Debug.Log("MatchEditor101.OpenImpl");

            Match.Me = new Match.User();
            Match.Opponent = new Match.User();
            Match.IsMaster = true;
            
            TaskManager.DoSecondsAfter(() =>
                {
                    OnOpenInternal(true);
                }, 1.0f);
        }

        protected override void CloseImpl(bool opponent)
        {
            UnityEngine.Debug.Log("MatchEditor101.CloseImpl");
        }

        protected override void SendInternalImpl(byte cmd, object msg)
        {
            UnityEngine.Debug.Log("MatchEditor101.SendInternalImpl : " + (PACKET)cmd);
            
            TaskManager.DoSecondsAfter(() =>
            {
                // The echoed READY carries this side's own data, so both users end up with the
                // same userData, and the handshake completes with this side's own message.
                if(cmd == (byte)PACKET.READY)
                {
                    ReadyPacket readyPacket = msg as ReadyPacket;
                    Match.Me.userData = readyPacket.userData;
                    Match.Opponent.userData = readyPacket.userData;
                }

                // FIN is not echoed because this side is master, and a received FIN is handled
                // only on the non-master side.
                if (cmd != (byte)PACKET.FIN)
                {
                    OnRecvInternal(cmd, msg);
                }
            }, 1.0f);
        }

        public MatchEditor101()
        {
        }
    }
}
