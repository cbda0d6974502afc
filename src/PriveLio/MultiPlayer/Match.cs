/*
 * Holds the single active match implementation and the two users it shares, and gives the game
 * static entry points that forward to that implementation. SetActive must run before any other
 * call, because the forwarding members read the implementation without a null check. Received play
 * messages, finish packets and close notices are relayed from the implementation's delegates to
 * this class's events. Sent messages are reported through OnSend only after the implementation has
 * sent them.
 */
using System;
using PriveLio.Diagnostics;

namespace PriveLio.MultiPlayer
{
    public static class Match
    {
        [Serializable]
        public class User
        {
            public object userData;
            public bool ready;
            /// <summary>
            /// 0 means no answer yet, 1 means yes and 2 means no; MatchImplBase.ReMatch sets it and
            /// InitUser resets it.
            /// </summary>
            public int rematchAnswer;
        }

        public static Match.User Me;

        public static Match.User Opponent;

        private static bool isMaster = false;
        
        public static int gameVariant = 0;

        public static event Action<object> OnSend;
        public static event Action<object> OnRecv;
        public static event Action<object> OnFin;
        public static event Action<bool> OnClose;

        static MatchImplBase impl;

        /// <summary>
        /// The master side alone sends FIN and so decides when a match ends; the other side can
        /// only ask with REQFIN.
        /// </summary>
        public static bool IsMaster
        {
            get { return isMaster; }
            set { isMaster = value; }
        }
        
        public static string TypeName
        {
            get { return impl.GetType().FullName; }
        }

        public static void SetActive(MatchImplBase _impl)
        {
            Debugger.Log("Match.SetActive : " + _impl.GetType().FullName);

            // Unhooks the previous implementation so its later callbacks no longer reach this
            // class's events.
            if (impl != null)
            {
                impl.OnRecv -= FireOnRecv;
                impl.OnFin -= FireOnFin;
                impl.OnClose -= FireOnClose;
            }

            impl = _impl;
            impl.OnRecv += FireOnRecv;
            impl.OnFin += FireOnFin;
            impl.OnClose += FireOnClose;
        }

        /// <summary>
        /// Clears ready flags and rematch answers for a new round; both users must already exist.
        /// </summary>
        public static void InitUser()
        {
            Debugger.Assert(Me != null, "Match101.InitUser :: Me. is null");
            Debugger.Assert(Opponent != null, "Match101.InitUser :: Me. is null");

            Me.ready = false;
            Me.rematchAnswer = 0;
            Opponent.ready = false;
            Opponent.rematchAnswer = 0;
        }

        public static bool IsOpen
        {
            get { return impl.IsOpen; }
        }
        
        public static void Open(int _gameVariant, Action<bool> callback)
        {
            gameVariant = _gameVariant;
            impl.Open(_gameVariant, callback); 
        }

        public static void Ready(object userData, object pkt, Action<Match.User, object> callback)
        {
            impl.Ready(userData, pkt, callback);
        }

        public static void Send(object msg)
        {
            impl.Send(msg);
            // OnSend fires after the implementation's Send returns, so listeners see only messages
            // already handed to it.
            FireOnSend(msg);
        }

        public static void ReMatch(bool answer, Action<bool> callback)
        {
            impl.ReMatch(answer, callback);
        }

        public static void Close(bool opponent)
        {
            impl.Close(opponent);
        }

        public static void Fin(object pkt)
        {
            impl.Fin(pkt);
        }

        static void FireOnSend(object msg)
        {
            if (OnSend != null)
                OnSend.Invoke(msg);
        }

        static void FireOnRecv(object msg)
        {
            if (OnRecv != null)
                OnRecv.Invoke(msg);
        }

        static void FireOnFin(object msg)
        {
            if (OnFin != null)
                OnFin.Invoke(msg);
        }

        static void FireOnClose(bool opponent)
        {
            if (OnClose != null)
                OnClose.Invoke(opponent);
        }

    }
}
