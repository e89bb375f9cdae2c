/*
 * Plays the Game scene from start to finish through player input: booting and menus, driving and
 * fuel, jumps, flips, landings, the tutorial, stage progress, the ways a run ends, revive,
 * end-of-run rewards, upgrades, the shop, challenges, progress reset, cheats, ads and settings.
 * Each test sets saved values through Boot or Play, acts with Tap, Hold and Release, and waits
 * with Frames or Until. It then checks UI texts, saved prefs, Var, console Log lines and the
 * sounds played.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the player does, through the Game scene as the player drives it.
/// </summary>
public class GameplayTests : GameTest
{
    [Fact]
    public void Boot_ReadsTheSaveOpensTheMenuAndLaysTheWorld()
    {
        Boot(("TotalScore", 1250), ("StartingLevel", 3), ("SelectedShipName", "Speedboat"));
        Assert.True(Open("MainScreen"));
        // 1250 coins show as "1.25K". The saved StartingLevel of 3 shows as stage "4".
        Assert.Equal(("1.25K", "4", "100%"), (Text("Cash"), Text("Stage"), Text("FuelPercent")));
        Assert.Equal("Speedboat", Player.graphicsHolder.Cast<Transform>().Single().name);
        GenerateTrack track = The.generateTrack;
        Assert.True(track.endPoint.z > 100 && track.envEndPoint.z > 100 && track.cloudParent.Cast<Transform>().Any());
        Assert.Equal(track.levels[1].GradientBotColor, Camera.main.backgroundColor);
    }

    [Fact]
    public void Play_StartsARunThatTheCameraFollows()
    {
        Boot();
        Tap("Play");
        Frames(120);
        Assert.True(Open("InGame"));
        Assert.Equal(gameState.gameplay, State);
        Assert.Contains("[analytics] Start game", Log);
        Assert.True(Player.transform.position.z > 1);
        Assert.Equal(Player.transform.position.z, The.gameCamera.transform.position.z);
    }

    [Fact]
    public void Drive_HoldingBurnsFuelForSpeedAndTheTrackKeepsComing()
    {
        // A best distance of 2 is low enough that the best-distance crown is shown during the run.
        Play(("BestDistance", 2));
        Hold(240);
        float fast = Speed;
        // After 240 frames of holding, 60% of the tank is left, and the fill bar matches it.
        Assert.Equal("60%", Text("FuelPercent"));
        Assert.Equal(0.6f, The.guiControl.fuelFill.fillAmount, 2);
        Release(120);
        Assert.True(Speed < fast && fast > 10);
        float z = Player.transform.position.z;
        // The distance label shows ten times Player.distance, followed by "m".
        Assert.Equal(Player.distance * 10 + "m", Text("Distance"));
        Assert.True(Player.distance > 2 && The.guiControl.bestDistanceCrown.activeSelf);
        // The slider tracks z / 500 to one decimal.
        Assert.Equal(z / 500, The.guiControl.distanceSlider.value, 1);
        // The track, the environment and the cloud trigger are all generated well ahead of the
        // boat.
        Assert.True(The.generateTrack.endPoint.z > z + 200 && The.generateTrack.envEndPoint.z > z + 250 && The.generateTrack.cloudTrigger > z + 400);
        JumpRamp far = Object.FindObjectsOfType<JumpRamp>().First(r => r.transform.position.z > z + 150);
        Assert.True(far.transform.position.y < 0);
    }

    [Fact]
    public void Jump_ARampLaunchesTheBoat()
    {
        Play();
        Until(() => Player.inAir);
        // The first ramp lifts the boat somewhere between z = 45 and 60.
        Assert.True(Player.transform.position.z > 45 && Player.transform.position.z < 60);
        Until(() => Player.transform.position.y > 2, 60);
    }

    [Fact]
    public void Flip_HoldingInTheAirTurnsTheBoatForCoins()
    {
        Play();
        Frames(200);
        Hold(0);
        Until(() => Player.inAir);
        Until(() => Var.totalScore > 0, 120);
        // The first flip pays 3 coins, and the label shows them as rich text.
        Assert.Equal((3, 1, "+<b>3</b>"), (Var.totalScore, Player.flipCount, Text("FlipCoinsGained")));
        Assert.Contains("flip2", Host.TakeSounds());
        Until(() => !Player.inAir);
        Assert.Equal(1, Var.bestFlipsInJump);
    }

    [Fact]
    public void Landing_LevelIsPerfectAndAnotherEndsTheStreak()
    {
        // The streak starts at 0, so the first perfect landing raises it to 1.
        Play(("PerfectLandingStreak", 0));
        Frames(200);
        Hold(0);
        Until(() => Player.inAir);
        Until(() => !Player.inAir);
        // A perfect landing shows its texts, refills 5% of the fuel and vibrates at level 3.
        Assert.Equal(("PERFECT !", "Fuel +5%", 1, 1), (Text("PerfectText"), Text("FuelGain"), Player.perfectCount, Var.perfectLandingStreak));
        Assert.Contains("[device] vibrate(3)", Log);
        Release(0);
        Until(() => Player.inAir);
        // Holding for 10 frames in the air turns the boat away from level, so the landing is not
        // perfect.
        Hold(10);
        Release(0);
        Until(() => !Player.inAir);
        // The perfect count drops back to 0, while the saved streak stays at 1. This landing's
        // last vibration is vibrate(1).
        Assert.Equal((0, 1), (Player.perfectCount, Var.perfectLandingStreak));
        Assert.EndsWith("[device] vibrate(1)", Log.Trim());
    }

    [Fact]
    public void Tutorial_TheFirstJumpShowsTheHintAndTheFirstLandingEndsIt()
    {
        Boot();
        Tap("Play");
        GameObject hint = Host.Find("HoldHint");
        Assert.False(hint.activeSelf);
        Until(() => Player.inAir);
        Assert.True(hint.activeSelf);
        Until(() => !Player.inAir);
        Assert.False(hint.activeSelf);
        // The first landing saves the tutorial as completed, stored as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
    }

    [Fact]
    public void Stage_TheFinishLineAfterTheTransitionRaisesTheStage()
    {
        Play();
        // Passing the finish line after the transition raises StartingLevel to 1. That can take up
        // to 5000 frames.
        Until(() => Var.startingLevel == 1, 5000);
        Assert.Equal("STAGE 1 PASSED!", Text("StageComplete"));
        Assert.Equal(1, PlayerPrefs.GetInt("StartingLevel"));
        Assert.Contains("confettiBurst", Host.TakeSounds());
        Frames(100);
        levelData level = The.generateTrack.levels[1];
        // The stage label is shown one-based. Fog and water take their colours from levels[1].
        Assert.Equal(("2", level.GradientBotColor.ToString(), level.waterColor.ToString()), (Text("Stage"), RenderSettings.fogColor.ToString(), Shader.GetGlobalColor("_WaterColor").ToString()));
        // After 100 frames the stage-complete text has faded out completely.
        Assert.Equal(0, The.guiControl.stageCompleteText.alpha);
    }

    [Fact]
    public void OutOfFuel_AnEmptyTankOnTheWaterEndsTheRun()
    {
        Play();
        Hold(0);
        Until(() => State == gameState.gameOver);
        // Holding from the start empties the tank on the water. The run ends with no revive
        // offered.
        Assert.False(Player.inAir);
        Frames(30);
        Assert.Equal(1, The.guiControl.OutOfGas.alpha);
        Assert.False(Open("RevivePopup"));
        Until(() => Open("GameOver"), 120);
        Assert.Contains("[device] vibrate(1)", Log);
    }

    [Fact]
    public void Crash_LandingUpsideDownEndsTheRunAndTheBoatSinks()
    {
        Play();
        Frames(200);
        Hold(150);
        Release(0);
        Until(() => State == gameState.gameOver);
        Until(() => Open("GameOver"), 120);
        // After the crash, the boat's graphics sink below -0.5.
        Assert.True(Player.graphicsHolder.position.y < -0.5f);
        Assert.Contains(Host.TakeSounds(), s => s.StartsWith("drown"));
        Assert.Contains("[device] vibrate(2)", Log);
    }

    [Fact]
    public void Revive_TheRewardedAdPutsTheBoatBackWithHalfATank()
    {
        Play();
        Hold(330);
        Release(0);
        Until(() => Open("RevivePopup"));
        Tap("Revive");
        Frames(2);
        // The revive restarts play with a 50% tank, and the boat is placed at the camera's z.
        Assert.Equal((gameState.gameplay, false, "50%"), (State, Open("RevivePopup"), Text("FuelPercent")));
        Assert.Equal(The.gameCamera.transform.position.z, Player.transform.position.z);
        Frames(400);
        // Play continues for 400 frames without the run ending.
        Assert.Equal(gameState.gameplay, State);
    }

    [Fact]
    public void GameOver_ShowsAndSavesTheRun()
    {
        Play(("BestDistance", 50));
        Hold(0);
        Until(() => Open("GameOver"));
        int distance = Player.distance;
        // The score is distance × 3 / 10 in integer division. For example, a distance of 57 gives
        // 171 / 10 = 17, with 34 offered for the double. The saved best of 50 shows as "500m".
        Assert.Equal((distance * 10 + "m", (distance * 3 / 10).ToString(), "500m", (distance * 3 / 10 * 2).ToString()),
            (Text("GameOverDistance"), Text("GameOverScore"), Text("BestDistance"), Text("DoubleAmount")));
        Assert.Equal((distance * 10, distance * 3 / 10), (PlayerPrefs.GetInt("TotalDistance"), PlayerPrefs.GetInt("BestEndOfRunScore")));
        Assert.Contains("[analytics] Complete game score " + distance * 3 / 10, Log);
        // The challenges file is written into the temporary persistent data folder that GameTest
        // set for this test.
        Assert.True(File.Exists(Application.persistentDataPath + "/challenges.bin"));
    }

    [Fact]
    public void Collect_CoinsFlyAndANewGameLoads()
    {
        Play();
        Hold(0);
        Until(() => Open("GameOver"));
        // Collecting adds the run's score to the saved total.
        int total = Var.totalScore + Var.score;
        Tap("Collect");
        Frames(10);
        Assert.NotEmpty(Object.FindObjectsOfType<CoinParticle>());
        Until(() => Open("MainScreen"), 200);
        Assert.Equal((total, 1, gameState.mainMenu), (PlayerPrefs.GetInt("TotalScore"), PlayerPrefs.GetInt("GameCount"), State));
        Assert.Equal(total.ToString(), Text("Cash"));
    }

    [Fact]
    public void Double_TheRewardedAdDoublesTheScoreAndCollectsIt()
    {
        Play();
        Hold(0);
        Until(() => Open("GameOver"));
        // The rewarded ad doubles the run score before it is added to the total.
        int total = Var.totalScore + Var.score * 2;
        Tap("Double");
        Assert.Contains("[ads] rewarded ad shown: double", Log);
        Until(() => Open("MainScreen"), 200);
        Assert.Equal(total, PlayerPrefs.GetInt("TotalScore"));
    }

    [Fact]
    public void Upgrades_AButtonBuysALevelWhenAffordable()
    {
        Boot(("TotalScore", 100));
        Tap("FuelTank");
        // Level 1 costs 50, leaving 50 coins. The label shows "LVL 2", and the next level's price
        // of 200 is more than 50, so the button is disabled.
        Assert.Equal((1, 50, "LVL 2", "200", "50"), (PlayerPrefs.GetInt("FuelTankLevel"), Var.totalScore, Text("FuelTankLevel"), Text("FuelTankPrice"), Text("Cash")));
        Assert.False(Host.Find("FuelTank").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Single(Object.FindObjectsOfType<GameEffect>(), e => e.name == "LevelUpEffect(Clone)");
        Tap("FuelTank");
        // The second tap does nothing, because the button is no longer interactable.
        Assert.Equal(1, Var.fuelTankLevel);
        Tap("Coins");
        // The Coins tab mirrors the background on x and moves coinsPanel to the last sibling slot.
        Near(new Vector3(-1, 1, 1), The.guiControl.upgradeBackground.localScale);
        Assert.Same(The.guiControl.coinsPanel, The.guiControl.coinsPanel.parent.Cast<Transform>().Last());
        Tap("Play");
        Hold(150);
        // With one fuel tank level, 150 frames of holding leave 79% of the tank.
        Assert.Equal("79%", Text("FuelPercent"));
    }

    [Fact]
    public void Shop_OpensAndClosesWithTheTopPanelFadingAgainstIt()
    {
        Boot();
        Tap("Shop");
        Frames(30);
        Assert.True(Open("Shop") && !Open("MainScreen"));
        // While the shop is open, its canvas is fully shown and the top panel's background is
        // hidden.
        Assert.Equal((1f, 0f), (The.guiControl.shopMenu.canvasGroup.alpha, The.guiControl.topPanelBackgroundGroup.alpha));
        Tap("CloseShop");
        Frames(30);
        Assert.True(Open("MainScreen") && !Open("Shop"));
        Assert.Equal(1, The.guiControl.topPanelBackgroundGroup.alpha);
    }

    [Fact]
    public void Challenges_AMetChallengeIsSavedAndStaysDone()
    {
        Play(("BestFlipsInJump", 1));
        // A saved best of one flip in a jump is enough for the Speedboat challenge, which is met
        // by the end of this run, not before it starts.
        Assert.Empty(The.challanges.completed);
        Hold(0);
        Until(() => Open("GameOver"));
        Assert.Equal(new[] { "Speedboat" }, The.challanges.completed);
        Host.LoadScene("Game");
        // Reloading the scene reads the completed challenge back from the saved file.
        Assert.Equal(new[] { "Speedboat" }, The.challanges.completed);
    }

    [Fact]
    public void ResetProgress_WipesTheSaveAndTheChallenges()
    {
        Play(("TotalScore", 500), ("BestFlipsInJump", 1));
        Hold(0);
        Until(() => Open("GameOver"));
        // The reset happens on a fresh boot, after a run that has saved both a score and a
        // challenge.
        Boot();
        Tap("ResetProgress");
        Frames(2);
        Assert.Equal((0, "0", 0), (Var.totalScore, Text("Cash"), PlayerPrefs.GetInt("TutorialCompleted")));
        Assert.False(File.Exists(Application.persistentDataPath + "/challenges.bin"));
        Assert.Empty(The.challanges.completed);
    }

    [Fact]
    public void Cheats_AddCoinsPerfectLandingsGodModeAndTheTestSuite()
    {
        Boot(("TutorialCompleted", true));
        Tap("AddCoins");
        Tap("Perfect");
        Tap("Godmode");
        Tap("MediationSuite");
        // AddCoins gives 150 coins, and both cheat flags are now on.
        Assert.Equal((150, true, true), (Var.totalScore, Cheats.alwaysPerfect, Cheats.godmode));
        Assert.Contains("[ads] mediation test suite shown", Log);
        Tap("Play");
        Until(() => Player.inAir);
        Until(() => !Player.inAir);
        Assert.Equal(1, Player.perfectCount);
        Hold(700);
        // With godmode on, an empty tank after 700 frames of holding does not end the run.
        Assert.Equal(("0%", gameState.gameplay), (Text("FuelPercent"), State));
    }

    [Fact]
    public void AdsStart_ConsentAndStartOnTheSessionsFirstScene()
    {
        Play();
        // The "\r" is stripped so the two adjacent lines match whatever line ending the console
        // wrote.
        Assert.Contains("[ads] GDPR consent: True\n[ads] started", Log.Replace("\r", ""));
        Hold(0);
        Until(() => Open("GameOver"));
        Tap("Collect");
        Until(() => Open("MainScreen"), 200);
        // Loading the scene again within the same session does not start the ads a second time.
        Assert.Single(Log.Split("[ads] started").Skip(1));
    }

    [Fact]
    public void Settings_SwitchesAreSavedAndLoadedWithTheGame()
    {
        Boot();
        Tap("SoundSwitch");
        Tap("AudioSwitch");
        Tap("VibrationSwitch");
        // The static switches flipped by the taps are set back to true here, so the next Boot has
        // to restore the saved values from the save itself.
        Audio.enabled = Vibration.enabled = Rennotra.Prefs.soundEnabled = true;
        Boot();
        // The loaded values match what the taps saved: sound, Audio and Vibration are off, and
        // music is on.
        Assert.Equal((false, true, false, false), (Rennotra.Prefs.soundEnabled, Rennotra.Prefs.musicEnabled, Audio.enabled, Vibration.enabled));
        Tap("Play");
        Hold(0);
        Until(() => Open("GameOver"));
        Assert.Empty(Host.TakeSounds());
        // With these switches saved off, a whole run plays no sound and reaches no device.
        Assert.DoesNotContain("[device]", Log);
    }
}
