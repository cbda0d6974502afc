namespace PriveLio
{
    /// <summary>
    /// Where the game's JSON data files are read from; the file system is set once and kept.
    /// </summary>
    public static class JsonFileSystem
    {
        private static ResourceFileSystem fileSystem;

        public static bool HasVaileFileSystem()
        {
            return fileSystem != null;
        }

        public static void SetFileSystem(ResourceFileSystem value)
        {
            fileSystem = value;
        }

        public static string Read(string name)
        {
            return fileSystem.Read(name);
        }
    }
}
