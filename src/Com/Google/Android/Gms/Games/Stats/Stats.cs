/*
 * A stats service whose loadPlayerStats takes a client and a bool and returns a PendingResult of a
 * result object, plus a Result subtype that yields PlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats {
    using UnityEngine;
    using Com.Google.Android.Gms.Common.Api;

    public interface Stats {

        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }

    public interface Stats_LoadPlayerStatsResult : Result {

        PlayerStats getPlayerStats();
    }
}
