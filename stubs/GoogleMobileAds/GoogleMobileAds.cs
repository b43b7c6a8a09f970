// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): src/ only names the namespace; initialising does nothing, no ad network here.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }
}
