/*
 * Finds a level's neighbour in its package, using level.num as its index into package.levels, and
 * returns null past either end.
 */
using Data;

public class LevelInfo
{
    public static Level NextLevel(Package package, Level level)
    {
        int num = level.num;
        if (num + 1 < package.levels.Length)
        {
            return package.levels[num + 1];
        }
        return null;
    }

    public static Level PrevLevel(Package package, Level level)
    {
        int num = level.num;
        if (num - 1 >= 0)
        {
            return package.levels[num - 1];
        }
        return null;
    }



}
