using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace PriveLio.Promotion
{
    public class Configuration
    {
        private const int ADMANAGER_VERSION = 3;
		
        public Order[] order;

        [JsonIgnore]
        public List<InterstitialZone> zoneList;
        
        private void UpdateZoneList()
        {
            if (PlayerPrefs.HasKey("InterstitialZone"))
            {
                UpdateZoneListByPrefs();
            }
            else
            {
                UpdateZoneListByResource();
            }
        }
        
        private void UpdateZoneListByPrefs()
        {
            try
            {
                var zones = JsonReader.Deserialize<InterstitialZone[]>(PlayerPrefs.GetString("InterstitialZone"));
                if (zones == null || zones.Length == 0)
                {
                    Diagnostics.Debugger.Assert(false, "Configuration.LoadZoneList zone is null or empty!!");
                    return;
                }
                
                zoneList = new List<InterstitialZone>(zones);
            }
            catch (JsonDeserializationException e)
            {
                Diagnostics.Debugger.LogError("Promotion.UpdateZoneListByPrefs JsonDeserializationException : " + e.Message);
            }
        }

        private void UpdateZoneListByResource()
        {
            var jsonAsset = Resources.Load("InterstitialZone") as TextAsset;
            if (jsonAsset == null || string.IsNullOrEmpty(jsonAsset.text))
            {
                Diagnostics.Debugger.Assert(false, "Configuration.LoadZoneList zonelist is null or empty!!");
                return;
            }

            try
            {
                var zones = JsonReader.Deserialize<InterstitialZone[]>(jsonAsset.text);
                if (zones == null || zones.Length == 0)
                {
                    Diagnostics.Debugger.Assert(false, "Configuration.LoadZoneList zone is null or empty!!");
                    return;
                }
                PlayerPrefs.SetString("InterstitialZone", jsonAsset.text);
                zoneList = new List<InterstitialZone>(zones);
            }
            catch (JsonDeserializationException e)
            {
                int line;
                int column;
                e.GetLineAndColumn(jsonAsset.text, out line, out column);
                Diagnostics.Debugger.LogError("AdManager.LoadFromJson JsonDeserializationException : " + e.Message + " on Line:" + line + "  Col:" + column);
            }
        }

        private static string ResourceJson
        {
            get
            {
                string fileName = "adconfig";
    #if UNITY_ANDROID
                    fileName += ".android";
    #elif UNITY_IOS
                    fileName += ".ios";
    #endif
                var jsonAsset = Resources.Load(fileName) as TextAsset;
                if (jsonAsset == null)
                {
                    Diagnostics.Debugger.LogError("adconfig not found : " + fileName);
                    return null;
                }
                return jsonAsset.text;
            }
        }
        
        public static Configuration GetConfig()
        {
            Configuration config = LoadFromJson(ResourceJson);
            if( config == null )
                return null;

            config.UpdateZoneList();
            
            return config;
        }
        
        public static Configuration LoadFromJson(string json)
        {
            var config = new Configuration();

            try
            {
                config.order = JsonReader.Deserialize<Order[]>(json);
            }
            catch (JsonDeserializationException e)
            {
                int line;
                int column;
                e.GetLineAndColumn(json, out line, out column);
                Diagnostics.Debugger.LogError("AdManager.LoadFromJson JsonDeserializationException : " + e.Message + " on Line:"+line+"  Col:"+column);
            }
            return config;
        }

        public bool IsMatchCondition(string zoneName, bool isEnter)
        {
            InterstitialZone.WHEN when = (isEnter == true) ? InterstitialZone.WHEN.IN : InterstitialZone.WHEN.OUT;
            
            foreach (var zone in zoneList)
            {
                if (zone.IsStatusMatch(zoneName, when))
                {
                    return true;
                }
            }

            return false;
        }

        public InterstitialZone GetZoneByCondition(string zone, bool isEnter)
        {
            var when = (isEnter == true) ? InterstitialZone.WHEN.IN : InterstitialZone.WHEN.OUT;

            foreach (var z in zoneList)
            {
                if (z.IsStatusMatch(zone, when))
                {
                    return z;
                }
            }
            
            return null;
        }

        public List<Order> GetOrdersByFilter(AdManager.AdType typeFilter, string networkFilter = null)
        {
            List<Order> adOrder = new List<Order>();

            for (int i = 0; i < order.Length; i++)
            {
                var o = order[i];
                if (o.adType == typeFilter)
                {
                    if (networkFilter == null || (o.adNetwork == networkFilter))
                    {
                        adOrder.Add(o);
                    }
                }
            }

            if (adOrder.Count == 0)
            {
                return null;
            }

            return adOrder;
        }
        
        
        public string Validate()
        {
            if( zoneList == null )
            {
                return "Error: zoneList is null";
            }

            if( order == null )
            {
                return "Error: order is null";
            }

            bool bannerOnlyAdMob = true;
            bool interOnlyAdMob = true;
            bool videoOnlyAdMob = true;

            foreach (var o in order)
            {
                if (o.adType == AdManager.AdType.BANNER && o.adNetwork != "admob")
                {
                    bannerOnlyAdMob = false;
                }
                if (o.adType == AdManager.AdType.INTERSTITIAL && o.adNetwork != "admob")
                {
                    interOnlyAdMob = false;
                }
                if (o.adType == AdManager.AdType.VIDEO && o.adNetwork != "admob")
                {
                    videoOnlyAdMob = false;
                }
            }

            if (!bannerOnlyAdMob || !interOnlyAdMob || !videoOnlyAdMob)
            {
                return "Error: admob is not exist!";
            }

            return "success";
        }
    }
}
