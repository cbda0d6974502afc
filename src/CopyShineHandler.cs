/*
 * Component whose only member, DoDataExchange, does nothing.
 */
using UnityEngine;

public class CopyShineHandler : BMRecycler
{
    public void DoDataExchange()
    {
    }
}
