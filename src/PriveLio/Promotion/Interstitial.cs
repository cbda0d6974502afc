/*
 * Base type for interstitial ads, holding the Status lifecycle and callback listener that the
 * AdMob subclass drives. In that subclass Load moves Status from None or Init to Loading, the load
 * event sets Loaded, and Show sets Show. Close, a failed load or Destroy return it to Init. Only
 * None and Init count as loadable, so Load on a loading, loaded or showing ad only logs a warning.
 */
using System;

namespace PriveLio.Promotion
{
    public class Interstitial
    {
        /// <summary>
        /// Protected so each subclass keeps its own status field of this type; the shown code only
        /// tests values for equality.
        /// </summary>
        protected enum Status
        {
            None = 0,
            Init,
            Loading,    //Status : Load Call or Loading
            Loaded,     //Status : Loaded
            Show        //Status : Show()
        };

        /// <summary>
        /// The AdMob subclass writes load, shown and closed callbacks here without a null check, so
        /// Create must set it before Load or Show runs.
        /// </summary>
        protected AdManagerCallbackListener admanagerCallback;

        /// <summary>
        /// Always builds the AdMob implementation; network is used only in the assert text. The
        /// callback listener is set here because the implementation's constructors do not create
        /// one.
        /// </summary>
        public static Interstitial Create(string network, string key, string[] pID)
        {
            var impl = new AdMobInterstitialImpl(key, pID);
            Diagnostics.Debugger.Assert(impl != null, "Interstitial.Create Fail : UnknownType " + network);
            impl.admanagerCallback = new AdManagerCallbackListener();
            return impl;
        }

        public bool IsLoaded
        {
            get { return IsLoadedImpl(); }
        }

        public bool IsLoadable
        {
            get { return IsLoadableImpl(); }
        }

        public virtual bool IsLoadedImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.IsLoadedImpl(). You have to override this method.");
            return false;
        }

        public virtual bool IsLoadableImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.IsLoadableImpl(). You have to override this method.");
            return false;
        }

        public virtual void Initialize()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.Initialize(). You have to override this method");
        }

        public virtual void Load(Action<bool> onLoaded = null)
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.Load(). You have to override this method");
        }


        /// <summary>
        /// onClosed receives whether the user left the app from the ad. The AdMob version calls it
        /// with false on the next frame when nothing was loaded.
        /// </summary>
        public virtual void Show(string zone, Action onShown, Action<bool> onClosed)
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.Show(). You have to override this method");
        }


        public virtual void Destroy()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Interstitial.Destroy(). You have to override this metdho");
        }

        /// <summary>
        /// Passed with each analytics event the subclass logs.
        /// </summary>
        public AdManager.AdType AdType = AdManager.AdType.INTERSTITIAL;
    }
}
