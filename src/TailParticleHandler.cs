/*
 * Exposes Clear to wipe the points already recorded by the trail renderer.
 */
using PriveLio.Diagnostics;
using UnityEngine;

public class TailParticleHandler : BMRecycler
{
    public TrailRenderer tr;

    public void Clear()
    {
        tr.Clear();
    }
}
