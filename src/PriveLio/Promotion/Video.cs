/*
 * Base type for rewarded video ads. Create always builds the AdMob implementation and records the
 * key as zoneId. IsLoaded, IsLoadable and IsAvailable forward to virtual Impl methods that assert
 * when not overridden. In the AdMob subclass IsLoaded reads its tracked status, while IsAvailable
 * asks the SDK ad object directly.
 */
using System;

namespace PriveLio.Promotion
{
    public class Video
    {
        /// <summary>
        /// A separate type from Interstitial.Status. The AdMob subclass reaches Loaded only from
        /// its load event, and returns to Init after close or 30 seconds after a failed load.
        /// </summary>
        protected enum Status
        {
            None = 0,
            Init,
            Loading,    //Status : Load Call or Loading
            Loaded,     //Status : Loaded
            Show        //Status : Show()
        };
        
        public string zoneId;

        /// <summary>
        /// The AdMob constructors create this listener themselves, so Create does not set it.
        /// </summary>
        protected AdManagerCallbackListener admanagerCallback;

        /// <summary>
        /// network is the network name in config, so a value other than "admob" is logged
        /// as the adapter name instead of the mediation class.
        /// </summary>
        public static Video Create(string network, string key, string[] pID)
        {
            Video video = new AdMobVideoImpl(network, key, pID);
            
            Diagnostics.Debugger.Assert(video != null, "Video.Create Fail : UnknownType " + network);

            if (video != null)
            {
                // zoneId holds the ad key passed in, not a zone name.
                video.zoneId = key;
                Diagnostics.Debugger.Log(network + ":" + key + "] Video.Create Done");
            }
            return video;
        }

        public bool IsLoaded
        {
            get { return IsLoadedImpl(); }
        }

        public bool IsLoadable
        {
            get { return IsLoadableImpl(); }
        }

        public bool IsAvailable
        {
            get { return IsAvailableImpl(); }
        }

        public AdManager.AdType AdType = AdManager.AdType.VIDEO;

        public virtual void Destroy()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.Destroy(). You have to override this method.");
        }

        public virtual bool IsLoadedImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.IsLoaded(). You have to override this method.");
            return false;
        }

        public virtual bool IsLoadableImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.IsLoadable(). You have to override this method");
            return false;
        }

        public virtual void Initialize()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.Initialize(). You have to override this method.");
        }

        /// <summary>
        /// No default value here, so calls through a Video reference must pass onLoaded even though
        /// the AdMob override declares null as its default.
        /// </summary>
        public virtual void Load(Action<bool> onLoaded)
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.Load(). You have to override this method.");
        }


        /// <summary>
        /// onClosed receives whether the reward was earned. The AdMob version calls it on close, or
        /// with false at once when no video is loaded.
        /// </summary>
        public virtual void Show(string zone, Action<bool> onClosed)
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.Show(). You have to override this method.");
        }

        public virtual bool IsAvailableImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Video.IsAvailable(). You have to override this method.");
            return false;
        }
    }
}
