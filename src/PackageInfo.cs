/*
 * Finds the package after or before a given one in the global package list from DataContainer,
 * using package.index as its position, and returns null past either end.
 */
using Data;

public class PackageInfo
{
    public static Package NextPackage(Package package)
    {
        int index = package.index;
        if (index + 1 < DataContainer<Data.Root>.Data.packages.Length)
        {
            return DataContainer<Data.Root>.Data.packages[index + 1];
        }
        return null;
    }

    public static Package PrevPackage(Package package)
    {
        int index = package.index;
        if (index - 1 >= 0)
        {
            return DataContainer<Data.Root>.Data.packages[index - 1];
        }
        return null;
    }



}
