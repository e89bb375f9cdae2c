/*
 * Checks the rules that scoring and a run's flow depend on, using the full Game scene: flip
 * counting, perfect landings and their rewards, the revive offer, interstitial timing, free
 * upgrades, and how the track moves from one level to the next. Most tests start a run with Play,
 * place the boat with Drop, then step frames until the player's air state changes. Results are
 * read from PlayerControl, Var and the saved prefs, and one test reads a private field of
 * PlayerControl by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on.
/// </summary>
public class GameRuleTests : GameTest
{
    /// <summary>Lifts the boat into the air in a run, turned as given.</summary>
    static void Drop(float height, Quaternion rotation)
    {
        // z is kept so the boat stays at its current place along the track and only its height
        // changes.
        Player.transform.position = new Vector3(0, height, Player.transform.position.z);
        Player.transform.rotation = rotation;
        // Both velocities are cleared so the only motion comes from the pose the test sets.
        Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Player.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    [Fact]
    public void AFlipIsArmedPastLevelAndCountedOncePerTurn()
    {
        Play();
        Frames(60);
        // With gravity off, the boat hangs at height 30 and stays in the air for the whole
        // sequence.
        Player.GetComponent<Rigidbody>().useGravity = false;
        int[] counts = new[] { 40, -5, 20, 40, 60, -5, 40 }.Select(pitch =>
        {
            Drop(30, Quaternion.Euler(pitch, 0, 0));
            Frames(3);
            return Player.flipCount;
        }).ToArray();
        // A pitch of 40 counts only after the boat has passed level at -5. The first 40 and the 20
        // add nothing. The second 40 counts 1, 60 does not count again within that turn, and
        // passing -5 re-arms the flip so the last 40 counts 2.
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2 }, counts);
    }

    /// <summary>
    /// With the cheat, a 30° landing still counts as perfect, and the refill from 0.98 is capped at
    /// a full tank, not 1.03.
    /// </summary>
    [Theory]
    [InlineData(0, 0, false, 1, 0.5f, 0.55f)]
    [InlineData(-30, 0, false, 0, 0.5f, 0.5f)]
    [InlineData(0, 180, false, 0, 0.5f, 0.5f)]
    [InlineData(-30, 0, true, 1, 0.98f, 1)]
    public void APerfectLandingIsLevelAndFacingAhead(float pitch, float yaw, bool cheat, int perfect, float tankBefore, float tankAfter)
    {
        Play();
        Frames(60);
        Cheats.alwaysPerfect = cheat;
        Drop(3, Quaternion.Euler(pitch, yaw, 0));
        Player.fuelAmount = Player.fuelMax * tankBefore;
        Until(() => Player.inAir);
        Until(() => !Player.inAir);
        Assert.Equal(perfect, Player.perfectCount);
        // A perfect landing refills 5% of the tank, up to a full one, and adds the bonus to the fast speed.
        Assert.Equal(tankAfter, Player.fuelAmount / Player.fuelMax, 3);
        float fastSpeed = (Player.baseFastSpeed + perfect * Player.perfectSpeedBonus) * Var.GetSpeedMultiplier(Var.speedLevel);
        // fastSpeed is private, so it is read by reflection. The comparison depends on the field
        // staying a float with that name.
        Assert.Equal(fastSpeed, typeof(PlayerControl).GetField("fastSpeed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player));
    }

    [Fact]
    public void ReviveIsOfferedOnceAndItsFirstLandingDoesNotCount()
    {
        Play();
        // 330 frames of holding followed by a release leads to the revive offer in these tests.
        Hold(330);
        Release(0);
        Until(() => Open("RevivePopup"));
        Tap("Revive");
        Cheats.alwaysPerfect = true;
        Until(() => Player.inAir);
        Until(() => !Player.inAir);
        // The first landing after a revive is not counted, even with alwaysPerfect set.
        Assert.Equal(0, Player.perfectCount);
        The.guiControl.GameOver();
        Frames(120);
        // Calling GameOver directly after a revive goes straight to the GameOver screen. The
        // revive popup is not offered a second time.
        Assert.False(Open("RevivePopup"));
        Assert.True(Open("GameOver"));
    }

    [Fact]
    public void AReviveLeftToDrainGoesOnToGameOver()
    {
        Play();
        Hold(330);
        Release(0);
        Until(() => Open("RevivePopup"));
        Frames(200);
        // After 200 frames the revive bar has drained below half, and the run has not yet ended.
        Assert.True(The.guiControl.reviveBar.fillAmount < 0.5f && !Open("GameOver"));
        Until(() => Open("GameOver"), 200);
        Assert.False(Open("RevivePopup"));
    }

    [Fact]
    public void AnInterstitialShowsOnAlternateGamesButNotAfterADouble()
    {
        Boot();
        The.guiControl.ResetGame();
        Frames(20);
        // The first reset shows no ad.
        Assert.DoesNotContain("interstitial", Log);
        The.guiControl.ResetGame();
        // The second reset shows an interstitial, so one appears on every other game.
        Assert.Contains("[ads] interstitial ad shown: gameOver", Log);
        Frames(20);
        // After two games, GameCount is 2 and the flag for the next interstitial is cleared.
        Assert.Equal((2, 0), (PlayerPrefs.GetInt("GameCount"), PlayerPrefs.GetInt("ShouldShowInterstitial")));
        Boot(("ShouldShowInterstitial", true));
        The.guiControl.DoDoublePoints();
        Frames(200);
        // The log holds exactly one interstitial, the earlier one. Collecting through
        // DoDoublePoints shows none, even though the flag was set.
        Assert.Single(Log.Split("interstitial ad shown").Skip(1));
        // Even so, the game is still counted, which brings GameCount to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("GameCount"));
    }

    [Theory]
    [InlineData(4, 49, 0)]
    [InlineData(5, 50, 0)]
    [InlineData(5, 49, 1)]
    public void AFreeUpgradeComesAfterFiveGamesForAnUnaffordableOne(int games, int coins, int granted)
    {
        // Four games are not enough. With 50 coins an upgrade is affordable, so none is given.
        // Five games with only 49 coins grant one level free.
        Boot(("GameCount", games), ("TotalScore", coins));
        Frames(2);
        int levels = Var.flipPointLevel + Var.fuelTankLevel + Var.speedLevel + Var.offlinePointLevel;
        Assert.Equal((granted, coins), (levels, Var.totalScore));
        // A granted upgrade resets GameCount to 0 and leaves the coins untouched.
        Assert.Equal(granted == 1 ? 0 : games, PlayerPrefs.GetInt("GameCount"));
    }

    [Fact]
    public void OnlyALevelWithATransitionAdvancesAndTheNextPieceCarriesTheFinishLine()
    {
        Host.LoadScene("Game");
        GenerateTrack track = The.generateTrack;
        levelData lagoon = track.levels[0];
        TrackScript transition = lagoon.transition;
        // Without a transition piece, the level never advances, however many environment pieces
        // are generated.
        lagoon.transition = null;
        Frames(1);
        for (int i = 0; i < 30; i++) track.GenerateEnv();
        Assert.Same(lagoon, track.currentlevel);
        lagoon.transition = transition;
        // With the transition restored, the next environment piece moves the track on to
        // levels[1].
        track.GenerateEnv();
        Assert.Same(track.levels[1], track.currentlevel);
        Assert.Empty(Object.FindObjectsOfType<FinishLine>());
        track.GeneratePiece(track.trackPieces[1]);
        // The finish line appears only once a track piece is generated. It is expected under a
        // clone of trackPieces[0].
        Assert.Equal(track.trackPieces[0].name + "(Clone)", Object.FindObjectsOfType<FinishLine>().Single().transform.parent.name);
    }
}
