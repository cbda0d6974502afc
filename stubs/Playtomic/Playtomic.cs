// Stand-in for Playtomic (game analytics/leaderboards client): Playtomic, whose initialisation is only logged (no network).
using UnityEngine;

public class Playtomic
{
    public static void Initialize(string publicKey, string privateKey, string apiUrl)
    {
        Debug.Log("Playtomic: Initialize(" + publicKey + ", " + apiUrl + ")");
    }
}
