using JsonFx.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// The player's flags across data sets. isFirstPlay starts false and is set on the first start;
    /// the other isFirst* flags start true and are cleared once the event they mark has been logged
    /// or shown; notices start on.
    /// </summary>
    public class UserRecord
    {
        public bool isFirstPlay;
        public bool isFirstCoinPoor = true;
        public bool isFirstUseCoin = true;
        public bool isFirstBuyIAP = true;
        public bool isFirstBombBooster = true;
        public bool isFirstRocketBooster = true;
        public bool isUnlockRainbowItem;
        public bool isUnlockLightningItem;
        public bool isOpendReview;
        public bool notice = true;
        public int useStarCount;
    }

    /// <summary>
    /// Holds the user record, kept in PlayerPrefs under one key for every data set.
    /// </summary>
    public class UserData
    {
        public UserRecord record = new UserRecord();

        internal void LoadContext()
        {
            string json = PlayerPrefs.GetString("record_user", "");
            record = string.IsNullOrEmpty(json) ? new UserRecord() : JsonReader.Deserialize<UserRecord>(json);
        }

        public void SaveContext()
        {
            PlayerPrefs.SetString("record_user", JsonWriter.Serialize(record));
            PlayerPrefs.Save();
        }
    }
}
