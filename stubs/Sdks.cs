// Stand-ins for the SDKs the game calls (none of their code): the Heyzap ads SDK (no ad network
// here: an ad is available once the SDK has started, and a shown ad finishes at once), the
// GameAnalytics SDK (events are logged), IosTapticFeedback (no iOS device: calls do nothing) and
// the [Reorderable] inspector attribute.
using UnityEngine;

namespace Heyzap
{
    /// <summary>Hears an ad's states: "show", "incentivized_result_complete" (rewarded ads), "hide".</summary>
    public delegate void AdDisplayListener(string state, string tag);

    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;
        public static void SetGdprConsent(bool consent) => Debug.Log("[ads] GDPR consent: " + consent);
        public static void Start(string publisherId, int options) { started = true; Debug.Log("[ads] started"); }
        public static void ShowMediationTestSuite() => Debug.Log("[ads] mediation test suite shown");

        internal static void Show(AdDisplayListener listener, string kind, string tag, bool rewarded)
        {
            if (!started) return;
            Debug.Log("[ads] " + kind + " ad shown: " + tag);
            listener?.Invoke("show", tag);
            if (rewarded) listener?.Invoke("incentivized_result_complete", tag);
            listener?.Invoke("hide", tag);
        }
    }

    public class HZShowOptions
    {
        public string Tag = "default";
    }

    public class HZIncentivizedShowOptions : HZShowOptions { }

    public static class HZInterstitialAd
    {
        static AdDisplayListener listener;
        public static bool IsAvailable() => HeyzapAds.started;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static void ShowWithOptions(HZShowOptions options) => HeyzapAds.Show(listener, "interstitial", options.Tag, false);
    }

    public static class HZIncentivizedAd
    {
        static AdDisplayListener listener;
        public static bool IsAvailable() => HeyzapAds.started;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static void ShowWithOptions(HZIncentivizedShowOptions options) => HeyzapAds.Show(listener, "rewarded", options.Tag, true);
    }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus status, string progression) =>
            Debug.Log("[analytics] " + status + " " + progression);

        public static void NewProgressionEvent(GAProgressionStatus status, string progression, int score) =>
            Debug.Log("[analytics] " + status + " " + progression + " score " + score);
    }
}

namespace IosTapticFeedback
{
    public enum NotificationFeedback { Success, Warning }
    public enum ImpactFeedback { Light, Medium, Heavy }

    public static class TapticManager
    {
        public static void Notification(NotificationFeedback feedback) { }
        public static void Impact(ImpactFeedback feedback) { }
        public static void Selection() { }
    }
}

public class ReorderableAttribute : System.Attribute { }
