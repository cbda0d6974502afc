using System.IO;
using UnityEngine;

/// <summary>
/// Reads the game's data files as text assets from Resources/Data/text/, inside the folder of the
/// current data set's postfix when there is one, the layout the level editor writes.
/// </summary>
public class ResourceFileSystem
{
    public string Read(string name)
    {
        string postfix = DataContainer<Data.Root>.GetPostfix();
        string path = "Data/text/" + (string.IsNullOrEmpty(postfix) ? "" : postfix + "/") + name;
        // The level editor saves to Assets/Data/text/ (relative to where the program runs); a file
        // saved there is read before the shipped copy, so the game loads what the editor wrote.
        if (File.Exists("Assets/" + path + ".txt"))
        {
            return File.ReadAllText("Assets/" + path + ".txt");
        }
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            throw new FileNotFoundException("no resource " + path, path);
        }
        return asset.text;
    }
}
