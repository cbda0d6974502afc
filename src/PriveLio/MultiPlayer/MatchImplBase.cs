/*
 * Drives one match through its states and leaves the transport to subclasses through OpenImpl,
 * CloseImpl and SendInternalImpl. The state is static, so every instance shares it and it survives
 * Match.SetActive swapping implementations. A subclass reports an opened room through
 * OnOpenInternal and passes each decoded packet to OnRecvInternal, which runs the ready handshake,
 * the master-decided finish and the rematch vote. Packets travel as one command byte followed by a
 * BinaryFormatter payload, read back under a binder that limits which types it will build.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace PriveLio.MultiPlayer
{
    public class MatchImplBase
    {
        /// <summary>
        /// Normal path: NONE, OPEN, OPENED, READY, PLAY, FIN, then REMATCH while a vote is pending;
        /// a settled vote returns to OPENED. IsOpen depends on this order and counts OPENED and
        /// every later state.
        /// </summary>
        public enum STATE { NONE, OPEN, OPENED, READY, PLAY, FIN, REMATCH }

        static MatchImplBase.STATE state = STATE.NONE;

        static public MatchImplBase.STATE State { 
            get { return state; } 
            private set 
            { 
                Debug.Log("Match101.Set state called : " + state + "->" + value);
                state = value;
            }
        }

        public bool IsOpen { get { return state >= STATE.OPENED; } }

        /// <summary>
        /// The opponent's READY message, kept in case it arrives before this side is ready so Ready
        /// can hand it over later.
        /// </summary>
        protected object opponentReadyMessage = null;

        public Action<object> OnRecv;
        public Action<object> OnFin;
        public Action<bool> OnClose;

        protected Action<bool> openCallback;
        protected Action<Match.User, object> readyCallback;
        protected Action<bool> rematchCallback;

        /// <summary>
        /// Valid only from NONE. The callback is answered by OnOpenInternal, or with false by Close
        /// if the match closes first.
        /// </summary>
        public void Open(int _gameVariant, Action<bool> callback)
        {
            Debugger.Assert(state == STATE.NONE, "Match101.Open state:" + state);
            Debugger.Assert(callback != null);

            this.openCallback = callback;

            State = STATE.OPEN;
            OpenImpl(_gameVariant, callback);
            
        }

        protected virtual void OpenImpl(int _gameVariant, Action<bool> callback)
        {
            Debugger.Assert(false, "MatchImplBase.OpenImpl called");
        }

        /// <summary>
        /// Success moves OPEN to OPENED, and failure moves it back to NONE. The callback is cleared
        /// after use so it is answered only once.
        /// </summary>
        protected void OnOpenInternal(bool success)
        {
            Debugger.Assert(state == STATE.OPEN, "Match101.OnOpenInternal state: " + state);
            Debugger.Assert(null != openCallback, "MatchImplBase.OnOpenInternal : openCallback is null");

            if (State != STATE.OPENED)
            {
                State = success ? STATE.OPENED : STATE.NONE;
            }

            Platform.SafeCallback(openCallback, success);
            openCallback = null;
        }

        /// <summary>
        /// Returns at once when already closed, so several disconnect notices for one match close
        /// it only once.
        /// </summary>
        public void Close(bool opponent)
        {
            Debugger.Log("Match101.Close called " + state);

            if (state == STATE.NONE)
            {
                return;
            }

            // Setting NONE before the callbacks matters. MatchGPGS101.CloseImpl leaves the room,
            // and its OnLeftRoom calls Close only when the state is not NONE, so the nested call
            // stops instead of looping.
            state = STATE.NONE;

            // A pending open is answered with false, and every pending callback is dropped so none
            // fires after the match is gone.
            Platform.SafeCallback(openCallback, false);
            openCallback = null;
            readyCallback = null;
            rematchCallback = null;

            OnClose(opponent);

            CloseImpl(opponent);
        }

        protected virtual void CloseImpl(bool opponent)
        {
            Debugger.Assert(false, "MatchImplBase.CloseImpl called");
        }

        [Serializable]
        public class ReadyPacket
        {
            public object userData;
            public object message;
        }

        /// <summary>
        /// The handshake completes on whichever side becomes ready second. If the opponent's READY
        /// has already arrived, this call finishes it; otherwise OnRecvInternal finishes it when
        /// the READY arrives.
        /// </summary>
        public void Ready(object userData, object pkt, Action<Match.User, object> callback)
        {
            Debugger.Assert(state >= STATE.OPENED, "Match101.Ready state:" + state);

            Debugger.Log("Match101.Ready called " + state);

            Match.Me.userData = userData;
            Match.Me.ready = true;

            ReadyPacket readyPacket = new ReadyPacket();
            readyPacket.userData = userData;
            readyPacket.message = pkt;

            SendInternal((byte)PACKET.READY, readyPacket);

            State = STATE.READY;
            this.readyCallback = callback;

            if (Match.Opponent.ready)
            {
                Debugger.Assert(readyCallback != null);
                Debugger.Assert(opponentReadyMessage != null);

                State = STATE.PLAY;

                // The callback runs on the next frame rather than inside this call, and it
                // receives the message the opponent sent with its READY.
                TaskManager.DoNextFrame(() => 
                    {
                        readyCallback(Match.Opponent, opponentReadyMessage);
                        readyCallback = null;
                    });
            }
        }

        public void Send(object msg)
        {
            SendInternal((byte)PACKET.PLAY, msg);
        }

        void SendInternal(byte cmd, object msg)
        {
            Debugger.Log("Match101.Send : cmd(" + cmd + "), msg type" + msg.GetType().FullName);
            SendInternalImpl(cmd, msg);
        }

        protected virtual void SendInternalImpl(byte cmd, object msg)
        {
            Debugger.Assert(false, "MatchImplBase.SendInternalImpl called");
        }

        /// <summary>
        /// Only the master ends a match. A non-master sends REQFIN and waits. The master, on REQFIN
        /// or on its own call, sends FIN and finishes locally. The non-master finishes when that
        /// FIN arrives.
        /// </summary>
        public void Fin(object pkt)
        {
            Debugger.Assert(State == STATE.PLAY, "Match101.Fin state is not PLAY : " + state);
            Debugger.Log("Match101.Fin isMaster(" + Match.IsMaster.ToString() + "), pkt(" + pkt.GetType().FullName + ")");
            
            if(Match.IsMaster==false)
            {                
                SendInternal((byte)PACKET.REQFIN, pkt);
            }
            else
            {
                SendInternal((byte)PACKET.FIN, pkt);
                FinInternal(pkt);
            }
        }

        /// <summary>
        /// Moves PLAY to FIN and passes the finishing packet to OnFin, which Match relays to its
        /// own event.
        /// </summary>
        protected void FinInternal(object msg)
        {
            Debugger.Assert(State == STATE.PLAY, "Match101.FinInternal state is not PLAY : " + state);

            State = STATE.FIN;

            if (OnFin != null)
                OnFin(msg);
        }


        /// <summary>
        /// The vote settles on whichever side learns both answers last; this call settles it when
        /// the opponent has already answered. Example: this side sends 1 (yes) and the opponent had
        /// sent 2, so the result is false. Only 1 and 1 gives true.
        /// </summary>
        public void ReMatch(bool answer, Action<bool> callback)
        {
            Debugger.Assert(State == STATE.FIN);
            Debugger.Log("Match101.ReMatch , state " + state);
            State = STATE.REMATCH;

            Match.Me.rematchAnswer = (answer ? 1 : 2);

            this.rematchCallback = callback;

            SendInternal((byte)PACKET.REMATCH, Match.Me.rematchAnswer);

            if (Match.Opponent.rematchAnswer == 1 || Match.Opponent.rematchAnswer == 2)
            {
                bool bReMatchResult = ((Match.Me.rematchAnswer == 1) && (Match.Opponent.rematchAnswer == 1));

                // Either result returns to OPENED and clears ready flags and answers, so Ready can
                // start the next round.
                State = STATE.OPENED;
                Match.InitUser();

                Platform.SafeCallback(rematchCallback, bReMatchResult);
                rematchCallback = null;
            }

        }

        /// <summary>
        /// Dispatches a decoded packet by its command byte. Where a packet can complete a handshake
        /// or vote, its case mirrors the local method that could have completed it first.
        /// </summary>
        protected void OnRecvInternal(byte cmd, object msg)
        {
            Debugger.Log("Match101.OnRecvInternal : " + (PACKET)cmd);
            
            switch ((PACKET)cmd)
            {
                case PACKET.READY:
                    {
                        ReadyPacket packet = msg as ReadyPacket;
                        Debugger.Assert(packet != null, "OnRealTimeMessageReceived.packet is null:" + msg.GetType().FullName);
                        Debugger.Assert(Match.Me != null, "OnRealTimeMessageReceived.PACKET.READY me null");
                        Debugger.Assert(Match.Opponent != null, "OnRealTimeMessageReceived.PACKET.READY opponent null");
                        Debugger.Assert(State == STATE.OPENED || State == STATE.READY, "OnRealTimeMessageReceived opened nor ready" + State);

                        Match.Opponent.ready = true;
                        Match.Opponent.userData = packet.userData;
                        this.opponentReadyMessage = packet.message;

                        // This side was ready first, so the handshake finishes here and the
                        // callback runs at once instead of on the next frame.
                        if (Match.Me.ready)
                        {
                            Debugger.Assert(readyCallback != null, "OnRealTimeMessageReceived.readycallback is null");
                            State = STATE.PLAY;
                            readyCallback(Match.Opponent, packet.message);
                            readyCallback = null;
                        }
                    }
                    break;

                case PACKET.FIN:
                    {
                        Debugger.Assert(!Match.IsMaster);
                        
                        FinInternal(msg);
                    }
                    break;

                // A REQFIN arriving after the match has left PLAY, such as a repeated request, is
                // only logged.
                case PACKET.REQFIN:
                    {
                        Debugger.Assert(Match.IsMaster);

                        if(State==STATE.PLAY)
                        {
                            Fin(msg);
                        }
                        else
                        {
                            Debug.LogWarning("Match101.OnRealTimeMessageReceived : packet.reqfin dupplicated" + State);
                        }
                    }
                    break;

                case PACKET.REMATCH:
                    {
                        Debugger.Assert(State == STATE.FIN || State == STATE.REMATCH);
                        int iRematch = (int)msg;
                        
                        Debugger.Assert(iRematch != 0, "MatchImplBase.OnRecv[Packet.REMATCH] Recieve message must 1 or 2,msg is" + iRematch);
                        Match.Opponent.rematchAnswer = iRematch;

                        // This side has already voted, so the vote settles here by the same rule
                        // as in ReMatch.
                        if (Match.Me.rematchAnswer != 0)
                        {
                            bool bReMatchResult = ((Match.Me.rematchAnswer == 1) && (Match.Opponent.rematchAnswer == 1));

                            State = STATE.OPENED;
                            Match.InitUser();

                            Platform.SafeCallback(rematchCallback, bReMatchResult);
                            rematchCallback = null;
                        }
                    }
                    break;

                case PACKET.PLAY:
                    OnRecv(msg);
                    break;

                default:
                    Debugger.Assert(false, "Match101.OnReceive Unknown command : " + cmd);
                    break;
            }
        }

        /// <summary>
        /// Writes the command as the first byte and the serialized object after it. A receiver
        /// reads data[0] as the command and decodes from offset 1.
        /// </summary>
        public static byte[] ObjectToByteArray(byte cmd, object obj)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                ms.WriteByte(cmd);
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies the bytes from offset to the end into a fresh stream and rewinds it, because the
        /// formatter reads from the current position.
        /// </summary>
        public static object ByteArrayToObject(byte[] arrBytes, int offset)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binForm = new BinaryFormatter();
                binForm.Binder = new PacketBinder();

                memStream.Write(arrBytes, offset, arrBytes.Length - offset);
                memStream.Seek(0, SeekOrigin.Begin);
                return binForm.Deserialize(memStream);
            }
        }

        // A packet comes from the opponent's device, so it is read back only as the types a game
        // sends: the game's own classes and .NET's plain data (primitives, strings, dates, decimals,
        // Guids, arrays, and Lists and Dictionaries of these). Any other type it names is refused.
        sealed class PacketBinder : SerializationBinder
        {
            static readonly Type[] plainTypes = { typeof(object), typeof(string), typeof(DateTime), typeof(decimal), typeof(Guid) };
            static readonly Type[] plainCollections = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };

            /// <summary>
            /// Ignores assemblyName and looks the type up by its full name, first in this game's
            /// assembly and then in the core library. A name found in neither, or a type IsAllowed
            /// rejects, stops deserialization with a SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = typeof(MatchImplBase).Assembly.GetType(typeName) ?? typeof(int).Assembly.GetType(typeName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("MatchImplBase.ByteArrayToObject : packet type not allowed " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Checks a type and, recursively, its element and generic argument types. Examples:
            /// List&lt;int&gt; passes as List&lt;&gt; with a primitive argument.
            /// Dictionary&lt;string, int[]&gt; passes, with int[] checked through its element int.
            /// List&lt;Type&gt; fails at Type.
            /// </summary>
            static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (type.IsGenericType)
                {
                    // a Dictionary also writes its key comparer, one of .NET's default EqualityComparers
                    bool defaultComparer = type.Assembly == typeof(int).Assembly && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>);
                    return (type.Assembly == typeof(MatchImplBase).Assembly || Array.IndexOf(plainCollections, type.GetGenericTypeDefinition()) >= 0 || defaultComparer)
                        && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
                }

                return type.Assembly == typeof(MatchImplBase).Assembly || type.IsPrimitive || Array.IndexOf(plainTypes, type) >= 0;
            }
        }
    }
}
