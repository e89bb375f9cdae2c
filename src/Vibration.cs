using UnityEngine;

/// <summary>
/// The enabled flag gates every vibration call except Cancel and HasVibrator.
/// </summary>
public static class Vibration
{
    public static bool enabled = true;

    #region Android

    // https://developer.android.com/reference/android/os/Vibrator#vibrate
    // https://developer.android.com/reference/android/os/Vibrator#vibrate:(long,%20int)

    // Vibrator
    public static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    /// <summary>
    /// These run once, in the type initializer, on first use of Vibration. Every call then reuses
    /// the same vibrator object.
    /// </summary>
    public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    /// <summary>
    /// "vibrator" is the Android system service name for the vibrator.
    /// </summary>
    public static AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

    /// <summary>
    /// Causes the device to vibrate with the default vibration.
    /// </summary>
    public static void Vibrate()
    {
        if (!enabled)
            return;

        if (isAndroid())
        {
            vibrator.Call("vibrate");

        }

        else
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Causes the device to vibrate for the duration specified by the milliseconds parameter.
    /// If the device doesn't support a vibration effect for this duration, but it does have some vibration support,
    /// a vibration will be played with a backup vibration effect.
    /// If the device doesn't have any vibration support, this method does nothing.
    /// This method requires the caller to hold the android.Manifest.permission.VIBRATE permission.
    /// </summary>
    public static void Vibrate(long milliseconds)
    {
        if (!enabled)
            return;

        if (isAndroid())
        {
            // A C# long maps to the Java long overload, which takes a duration in milliseconds.
            vibrator.Call("vibrate", milliseconds);
        }

        else
        {
            Handheld.Vibrate();
        }
    }

    public static void Vibrate(long[] pattern, int repeat)
    {
        if (!enabled)
            return;

        if (isAndroid())
        {
            // Per Android, the pattern alternates off and on durations, starting with a delay.
            // Repeat is the index to loop from, with -1 meaning play once.
            vibrator.Call("vibrate", pattern, repeat);
        }

        else
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// There is a support for a vibrator or not
    /// </summary>
    public static bool HasVibrator()
    {
        // Reports the platform check, not the hardware.
        return isAndroid();
    }

    /// <summary>
    /// Cancel vibration
    /// </summary>
	public static void Cancel()
    {
        // Cancel is not gated by enabled, so it still stops a vibration that is running after
        // vibration is switched off.
        if (isAndroid())
        {
            vibrator.Call("cancel");
        }
    }


    /// <summary>
    /// Returns true unconditionally, so every caller takes the Android branch.
    /// </summary>
    private static bool isAndroid()
    {
        return true;
    }

    #endregion

    #region iOS

    public static void Notification(IosTapticFeedback.NotificationFeedback index)
    {
        if (!enabled)
            return;

        Notification((int)index);
    }

    public static void Notification(int index)
    {
        if (!enabled)
            return;

        if (isAndroid())
        {
            // On the Android path the feedback index becomes a duration of index + 1 ms; e.g.
            // index 2 vibrates for 3 ms.
            Vibrate(index + 1);
        }
        else if (CanTaptic())
        {
            IosTapticFeedback.TapticManager.Notification((IosTapticFeedback.NotificationFeedback)index);
        }
    }

    public static void Impact(IosTapticFeedback.ImpactFeedback index)
    {
        if (!enabled)
            return;

        Impact((int)index);
    }

    public static void Impact(int index, bool onlyIos = false)
    {
        if (!enabled)
            return;

        // With onlyIos set, the Android vibration is skipped.
        if (isAndroid() && !onlyIos)
        {
            Vibrate(index + 1);
        }
        else if (CanTaptic())
        {
            IosTapticFeedback.TapticManager.Impact((IosTapticFeedback.ImpactFeedback)index);
        }
    }

    public static void SelectionUpdate()
    {
        if (!enabled)
            return;

        IosTapticFeedback.TapticManager.Selection();
    }

    public static bool CanTaptic()
    {
        return false;
    }

    #endregion
}
