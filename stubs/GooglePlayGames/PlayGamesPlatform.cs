// Stand-in for Google Play Games plugin for Unity: PlayGamesPlatform, the entry to the Play Games services (real-time multiplayer).
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly IRealTimeMultiplayerClient realTime = new RealTimeMultiplayerClient();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public IRealTimeMultiplayerClient RealTime
        {
            get { return realTime; }
        }
    }
}
