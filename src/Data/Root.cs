using JsonFx.Json;
using PriveLio;

namespace Data
{
    /// <summary>
    /// One data set: the package list and each package's EpisodeN_package levels read through
    /// JsonFileSystem for the current postfix, numbered in order, with every record read back
    /// from PlayerPrefs. currentPackage and currentLevel are what the play scene opens.
    /// </summary>
    public class Root
    {
        public Package[] packages;
        public Package currentPackage;
        public Level currentLevel;
        public UserData userdata = new UserData();

        public Root()
        {
            if (!JsonFileSystem.HasVaileFileSystem())
            {
                JsonFileSystem.SetFileSystem(new ResourceFileSystem());
            }
            packages = JsonReader.Deserialize<Package[]>(JsonFileSystem.Read("packages"));
            int levelNumber = 0;
            for (int i = 0; i < packages.Length; i++)
            {
                packages[i].index = i;
                packages[i].levels = JsonReader.Deserialize<Level[]>(JsonFileSystem.Read("Episode" + (i + 1) + "_package"));
                packages[i].LoadContext();
                for (int j = 0; j < packages[i].levels.Length; j++)
                {
                    packages[i].levels[j].levelNumber = levelNumber++;
                    packages[i].levels[j].LoadContext();
                }
            }
            userdata.LoadContext();
        }

        /// <summary>
        /// Stars earned over every level of the set, spent ones included.
        /// </summary>
        public int StarCount()
        {
            int count = 0;
            for (int i = 0; i < packages.Length; i++)
            {
                for (int j = 0; j < packages[i].levels.Length; j++)
                {
                    count += packages[i].levels[j].record.starCount;
                }
            }
            return count;
        }
    }
}
