// Stand-ins for the ad networks (the AdMob banner and interstitial plug-ins, Chartboost): they log
// and count what they are asked to show; nothing is shown and nothing is paid.
using UnityEngine;

public static class AdmobMIRETRA
{
    public static int shown, hidden;
    public static void _showBanner() { shown++; Debug.Log("Ad: banner shown"); }
    public static void _hideBanner() { hidden++; Debug.Log("Ad: banner hidden"); }
}

public class AdmobVNTIS_Interstitial : MonoBehaviour
{
    public static int shown;
    public static void _showInterstitial() { shown++; Debug.Log("Ad: interstitial"); }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public static class Chartboost
    {
        public static int moreApps;
        public static void showMoreApps(CBLocation location) { moreApps++; Debug.Log("Ad: more apps"); }
    }
}
