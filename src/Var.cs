using UnityEngine;
using Rennotra;

/// <summary>
/// The player's progress and records. SaveData and LoadData move them through PlayerPrefs together
/// with the settings in Prefs; the session values at the bottom are not saved.
/// </summary>
public static class Var
{
    /// <summary>
    /// Must match the default skin's object name, which the scene builds from this constant.
    /// </summary>
    public const string defaultShipName = "Canoe";

    /// <summary>
    /// startingLevel counts from 0.
    /// </summary>
    public static int totalScore, gameCount, startingLevel;
    public static int flipPointLevel, fuelTankLevel, speedLevel, offlinePointLevel;
    public static bool tutorialCompleted, shouldShowInterstitial;
    public static string selectedShipName = defaultShipName;

    // Records
    public static int bestDistance, bestFlipsInJump, bestFlipsInRun, perfectLandingStreak, bestEndOfRunScore;
    public static int totalFlips, totalDistance;

    // Session
    public static int score;
    public static bool firstRunInSession = true;
    public static float levelDistanceStart, levelCompleteDistance;

    public static void SaveData()
    {
        // Keys must match LoadData exactly; a renamed key reads as a new game.
        PlayerPrefs.SetInt("TotalScore", totalScore);
        PlayerPrefs.SetInt("GameCount", gameCount);
        PlayerPrefs.SetInt("StartingLevel", startingLevel);
        PlayerPrefs.SetInt("FlipPointLevel", flipPointLevel);
        PlayerPrefs.SetInt("FuelTankLevel", fuelTankLevel);
        PlayerPrefs.SetInt("SpeedLevel", speedLevel);
        PlayerPrefs.SetInt("OfflinePointLevel", offlinePointLevel);
        Prefs.SetBool("TutorialCompleted", tutorialCompleted);
        Prefs.SetBool("ShouldShowInterstitial", shouldShowInterstitial);
        PlayerPrefs.SetString("SelectedShipName", selectedShipName);
        PlayerPrefs.SetInt("BestDistance", bestDistance);
        PlayerPrefs.SetInt("BestFlipsInJump", bestFlipsInJump);
        PlayerPrefs.SetInt("BestFlipsInRun", bestFlipsInRun);
        PlayerPrefs.SetInt("PerfectLandingStreak", perfectLandingStreak);
        PlayerPrefs.SetInt("BestEndOfRunScore", bestEndOfRunScore);
        PlayerPrefs.SetInt("TotalFlips", totalFlips);
        PlayerPrefs.SetInt("TotalDistance", totalDistance);
        Prefs.SaveGameSettings();
        // Written to disk last, after every value is set.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key reads as a new game's value.
    /// </summary>
    public static void LoadData()
    {
        totalScore = PlayerPrefs.GetInt("TotalScore", 0);
        gameCount = PlayerPrefs.GetInt("GameCount", 0);
        startingLevel = PlayerPrefs.GetInt("StartingLevel", 0);
        flipPointLevel = PlayerPrefs.GetInt("FlipPointLevel", 0);
        fuelTankLevel = PlayerPrefs.GetInt("FuelTankLevel", 0);
        speedLevel = PlayerPrefs.GetInt("SpeedLevel", 0);
        offlinePointLevel = PlayerPrefs.GetInt("OfflinePointLevel", 0);
        tutorialCompleted = Prefs.GetBool("TutorialCompleted", false);
        shouldShowInterstitial = Prefs.GetBool("ShouldShowInterstitial", false);
        selectedShipName = PlayerPrefs.GetString("SelectedShipName", defaultShipName);
        bestDistance = PlayerPrefs.GetInt("BestDistance", 0);
        bestFlipsInJump = PlayerPrefs.GetInt("BestFlipsInJump", 0);
        bestFlipsInRun = PlayerPrefs.GetInt("BestFlipsInRun", 0);
        perfectLandingStreak = PlayerPrefs.GetInt("PerfectLandingStreak", 0);
        bestEndOfRunScore = PlayerPrefs.GetInt("BestEndOfRunScore", 0);
        totalFlips = PlayerPrefs.GetInt("TotalFlips", 0);
        totalDistance = PlayerPrefs.GetInt("TotalDistance", 0);
        Prefs.LoadGameSettings();
    }

    /// <summary>
    /// Wipes every saved value, settings included, and stores a new game.
    /// </summary>
    public static void ResetData()
    {
        // LoadData must follow DeleteAll so every field takes its default, and SaveData then
        // stores those defaults instead of the old values.
        PlayerPrefs.DeleteAll();
        LoadData();
        SaveData();
    }

    public static float GetFuelSize(int level)
    {
        // Level 0 gives 100 and level 3 gives 160.
        return 100 + level * 20;
    }

    public static float GetSpeedMultiplier(int level)
    {
        // Level 5 gives 1.5.
        return 1 + level * 0.1f;
    }

    public static float GetFlipCoins(int level)
    {
        // Level 2 gives 6.
        return 3 + level * 1.5f;
    }

    /// <summary>
    /// 50 for the first upgrade, then growing with the square of the level: 200, 450, 800...
    /// </summary>
    public static int GetUpgradePrice(int level)
    {
        return 50 * (level + 1) * (level + 1);
    }
}
