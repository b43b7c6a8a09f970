// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms): the types src/Com/Google/Android/Gms names; Android only, so nothing here talks to Play services.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class GoogleApiClient { }
    public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
