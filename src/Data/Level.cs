using JsonFx.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// Move count, colour palette, fixed first shooter colours and the three star thresholds.
    /// </summary>
    public class BoardCondition
    {
        public int moveCount;
        public int[] color = new int[0];
        public int[] startColor = new int[0];
        public int[] starScore = new int[3];
    }

    /// <summary>
    /// What the player has done with one level; a level starts locked.
    /// </summary>
    public class LevelRecord
    {
        public bool locked = true;
        public bool isClear;
        public int starCount;
        public int bestScore;
        public int tryCount;
        public int goodTryCount;
        public int continueImpCount;
        public int continueClickCount;
        public bool isGainReward;
    }

    /// <summary>
    /// A level as the package files hold it. num is its position in the package, levelNumber its
    /// position across the data set; the record is not part of the file but is kept in PlayerPrefs
    /// per level number, the same for every data set.
    /// </summary>
    public class Level
    {
        public int num;
        public int levelNumber;
        public bool isSpinner;
        public int rubberDuckCount;
        public BoardCondition boardCondition = new BoardCondition();
        public Bubble[] bubbles = new Bubble[0];
        public Bubble[] covers = new Bubble[0];
        public Bubble[] creators = new Bubble[0];

        [JsonIgnore]
        public LevelRecord record = new LevelRecord();

        internal void LoadContext()
        {
            string json = PlayerPrefs.GetString("record_level_" + levelNumber, "");
            record = string.IsNullOrEmpty(json) ? new LevelRecord() : JsonReader.Deserialize<LevelRecord>(json);
        }

        public void SaveContext()
        {
            PlayerPrefs.SetString("record_level_" + levelNumber, JsonWriter.Serialize(record));
            PlayerPrefs.Save();
        }
    }
}
