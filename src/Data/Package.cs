using JsonFx.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A package starts locked; isClear is set once its last level is cleared.
    /// </summary>
    public class PackageRecord
    {
        public bool locked = true;
        public bool isClear;
    }

    /// <summary>
    /// One entry of the package list; its levels come from the matching EpisodeN_package file and
    /// its record from PlayerPrefs per index, the same for every data set.
    /// </summary>
    public class Package
    {
        public int index;
        public Level[] levels = new Level[0];

        [JsonIgnore]
        public PackageRecord record = new PackageRecord();

        internal void LoadContext()
        {
            string json = PlayerPrefs.GetString("record_package_" + index, "");
            record = string.IsNullOrEmpty(json) ? new PackageRecord() : JsonReader.Deserialize<PackageRecord>(json);
        }

        public void SaveContext()
        {
            PlayerPrefs.SetString("record_package_" + index, JsonWriter.Serialize(record));
            PlayerPrefs.Save();
        }
    }
}
