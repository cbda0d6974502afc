/*
 * Base type for banner ads. Create always builds the AdMob banner implementation, gives it its own
 * callback listener and sets its bottom-placement flag. The IsLoaded, IsLoadable and IsVisible
 * properties forward to virtual Impl methods. Every base virtual except Reload raises a failed
 * assert, so a method the subclass does not override shows up in the debugger instead of doing
 * nothing.
 */
using System;

namespace PriveLio.Promotion
{
    public class Banner
    {
        public AdManagerCallbackListener admanagerCallback;

        /// <summary>
        /// network is used only in the assert text. bannerOnBottom goes to the implementation's
        /// constructor and is written to the field again below.
        /// </summary>
        public static Banner Create(string network, string key, bool bannerOnBottom = true)
        {
       
            Banner banner = new AdMobBannerImpl(network, bannerOnBottom, key);
            
            Diagnostics.Debugger.Assert(banner != null, "Banner.Create Fail : UnknownType " + network);

            if (banner != null)
            {
                // Each banner gets its own listener object, so callbacks stored on one banner
                // never reach another.
                banner.admanagerCallback = new AdManagerCallbackListener();
                banner.bannerOnBottom = bannerOnBottom;
                Diagnostics.Debugger.Log(banner.GetType().Name + "] Banner.Create");
            }

            return banner;
        }
        
        public bool IsLoaded
        {
            get { return IsLoadedImpl(); }
        }

        public bool IsLoadable
        {
            get { return IsLoadableImpl(); }
        }

        public bool IsVisible
        {
            get { return IsVisibleImpl(); }
        }

        /// <summary>
        /// Defaults to true; Create overwrites it with its own argument.
        /// </summary>
        public bool bannerOnBottom = true;
        public AdManager.AdType AdType = AdManager.AdType.BANNER;

        /// <summary>
        /// Unlike the other virtuals, the base Reload is an empty no-op, so a subclass that skips
        /// it gets no assert.
        /// </summary>
        public virtual void Reload()
        {

        }

        public virtual void Initialize()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.Initialize(). You have to override this method.");
        }

        public virtual void Load(Action<bool> callback = null)
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.Load(). You have to override this method");
        }

        public virtual int GetBannerHeightInPixel()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.GetBannerHeightInPixel(). You have to override this method");
            // A subclass that does not override this reports a height of 0 after the failed
            // assert.
            return 0;
        }

        public virtual void Show()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.Show(). You have to override this method");
        }

        public virtual void Destroy()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.Destroy(). You have to override this method");
        }

        public virtual void Hide()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.Hide(). You have to override this method");
        }

        public virtual bool IsVisibleImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.IsVisible(). You have to override this method");
            return false;
        }

        public virtual bool IsLoadableImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.IsLoadable(). You have to override this method");
            return false;
        }

        public virtual bool IsLoadedImpl()
        {
            Diagnostics.Debugger.Assert(false, "PriveLio.Promotion.Banner.IsLoaded(). You have to override this method");
            return false;
        }
    }
}
