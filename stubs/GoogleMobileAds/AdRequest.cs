// Stand-in for Google Mobile Ads Unity plugin: AdRequest and its Builder (targeting extras such as "npa").
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        /// <summary>
        /// Only extras are kept here; the plugin's request also carries keywords, test devices and
        /// other targeting.
        /// </summary>
        internal readonly Dictionary<string, string> extras;

        AdRequest(Dictionary<string, string> extras)
        {
            this.extras = extras;
        }

        public override string ToString()
        {
            return "{" + string.Join(",", extras.Select(e => e.Key + "=" + e.Value)) + "}";
        }

        public class Builder
        {
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new Dictionary<string, string>(extras));
            }
        }
    }
}
