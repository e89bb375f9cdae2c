/*
 * Exercises the reusable components one at a time, on small objects built in code inside the empty
 * scene that the base class loads, except where a test calls Boot. Make returns each component on
 * an inactive object so that its public fields can be set first, and the test then activates it
 * and advances the simulation with Frames. Results are read back from Unity state, from the sound
 * queue and pointer of Host, and from the captured console Log, where device vibrations appear as
 * lines. The base constructor resets the shared switches before each test, so no test depends on
 * another having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Rennotra;
using Rennotra.Math;
using Rennotra.Misc;
using Rennotra.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Math = Rennotra.Math.Math;
using Object = UnityEngine.Object;

/// <summary>
/// The reusable parts, on small objects built for them.
/// </summary>
public class ComponentTests : GameTest
{
    /// <summary>An inactive object, so that fields can be set before Awake.</summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        // The RectTransform is there from the start, so that UI components such as Image, Text and
        // InfiniScrollRect can be added and placed by anchoredPosition.
        var g = new GameObject(name, typeof(RectTransform));
        g.SetActive(false);
        // With worldPositionStays false, the local position and scale are kept as they are, and a
        // null parent leaves the object at the scene root.
        g.transform.SetParent(parent, false);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// 4410 mono samples at 44100 Hz make a 0.1 second clip; tests identify the clips only by the
    /// name that Host.TakeSounds reports.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>
    /// Records whether Awake has run on a given instance, so the instantiate test can tell when a
    /// clone wakes.
    /// </summary>
    public class Probe : MonoBehaviour
    {
        public bool awoken;
        void Awake() { awoken = true; }
    }

    /// <summary>
    /// A serializable type that the test expects the deserializer to refuse.
    /// </summary>
    [Serializable]
    public class Payload { public int value; }

    [Fact]
    public void MenuScreen_OpenCloseBackAndFind()
    {
        var root = new GameObject("Menus").transform;
        MenuScreen a = Make<MenuScreen>("A", root), b = Make<MenuScreen>("B", root);
        // Only A gets an Animator. The asserts expect A to stay active for a while after B
        // replaces it, and expect B to go inactive as soon as it closes.
        a.gameObject.AddComponent<Animator>();
        MenuScreen.SetupMenuScreens(root);
        MenuScreen.Open("A");
        MenuScreen.Open("B");
        Assert.True(MenuScreen.IsOpen("B") && !MenuScreen.IsOpen("A") && a.gameObject.activeSelf);
        Frames(16);
        Assert.False(a.gameObject.activeSelf);
        // A is already closed at this point. OpenPrevious is then expected to return to A, the
        // screen that was open before B.
        MenuScreen.Close("A");
        MenuScreen.OpenPrevious();
        Assert.True(MenuScreen.IsOpen("A") && !b.gameObject.activeSelf);
        MenuScreen.CloseAll();
        Frames(16);
        Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
        // A lookup by name returns the component itself, and an unknown name gives null instead of
        // throwing.
        Assert.Same(b, MenuScreen.GetByName("B"));
        Assert.Null(MenuScreen.GetByName("C"));
    }

    [Fact]
    public void MenuScreen_ReopenedWhileClosingStaysOpen()
    {
        var root = new GameObject("Menus").transform;
        MenuScreen a = Make<MenuScreen>("A", root);
        Make<MenuScreen>("B", root);
        a.gameObject.AddComponent<Animator>();
        MenuScreen.SetupMenuScreens(root);
        MenuScreen.Open("A");
        MenuScreen.Open("B");
        // Five frames is less than the 16 that the first test waits for A to finish closing, so A
        // is reopened while its close is still pending.
        Frames(5);
        MenuScreen.Open("A");
        Frames(20);
        // The pending close must not deactivate A after it has been reopened.
        Assert.True(a.gameObject.activeSelf && MenuScreen.IsOpen("A"));
    }

    [Fact]
    public void SimpleButton_PressLooksStatesClickAndTheSharedSwitch()
    {
        SimpleButton button = Make<SimpleButton>("Button");
        button.backgroundImage = Make<Image>("Background", button.transform);
        Shadow shadow = button.backgroundImage.gameObject.AddComponent<Shadow>();
        shadow.effectDistance = new Vector2(4, -4);
        button.contents = (RectTransform)Make<Image>("Contents", button.transform).transform;
        button.texts = new[] { Make<Text>("Label", button.transform) };
        // pressDownAmount 0.5 is expected to move the contents by half of the shadow offset and to
        // shrink the shadow by that same half.
        button.onState = new SimpleButton.ButtonStateData { pressDownAmount = 0.5f };
        button.offState = new SimpleButton.ButtonStateData { textColor = Color.clear, backgroundShadow = false };
        button.pressSound = Clip("press");
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        button.gameObject.SetActive(true);
        // The pointer handlers are called with null event data.
        button.OnPointerDown(null);
        // Half of the shadow offset (4, -4) is (2, -2), so the contents move to (2, -2) and the
        // shadow drops to (2, -2).
        Near(new Vector3(2, -2, 0), button.contents.anchoredPosition);
        Near(new Vector3(2, -2, 0), shadow.effectDistance);
        Assert.Equal(new[] { "press" }, Host.TakeSounds());
        // Releasing the pointer restores both values: the contents return to zero and the shadow
        // returns to (4, -4).
        button.OnPointerUp(null);
        Near(Vector3.zero, button.contents.anchoredPosition);
        Near(new Vector3(4, -4, 0), shadow.effectDistance);
        button.OnPointerClick(null);
        // Only the first click counts. With UI.interactive false the second click is ignored, so
        // clicks stays at 1. The GameTest constructor sets the flag back to true.
        UI.interactive = false;
        button.OnPointerClick(null);
        Assert.Equal(1, clicks);
        // The off state gives the label a clear colour and disables the background shadow.
        button.SetToggleGraphics(false);
        Assert.Equal((Color.clear, false), (button.texts[0].color, shadow.enabled));
    }

    static InfiniScrollRect Scroller()
    {
        InfiniScrollRect list = Make<InfiniScrollRect>("List");
        // Five children named Item0 to Item4, all active, so the list takes every one of them as
        // an element.
        for (int i = 0; i < 5; i++) Make<Image>("Item" + i, list.transform).gameObject.SetActive(true);
        list.sounds.scroll = Clip("scroll");
        list.vibration.onScroll = 1;
        // The curve rises from 0 at one edge to 1 at the middle and falls back to 0 at the other
        // edge, so elements get smaller the farther they sit from the centre.
        list.transforming = new InfiniScrollRect.TransformFeatures { useScaling = true, scalingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)) };
        list.gameObject.SetActive(true);
        // Two frames give the list time to lay out its elements before the tests read positions.
        Frames(2);
        return list;
    }

    /// <summary>
    /// Drops the four-character "Item" prefix, so the string lists element indices in the list's
    /// own order, for example "3 4 0 1 2".
    /// </summary>
    static string Order(InfiniScrollRect list) => string.Join(" ", list.listElements.Select(e => e.gameObject.name.Substring(4)));

    [Fact]
    public void InfiniScrollRect_LaysOutDragsSettlesJumpsAndScrolls()
    {
        InfiniScrollRect list = Scroller();
        // Item0 sits in the centre, with two elements on each side. The two that would run past
        // the right end wrap around to the left.
        Assert.Equal("3 4 0 1 2", Order(list));
        // Children are read in creation order, Item0 to Item4. The layout places them 100 apart
        // around the centre: 0, 100, 200, then -200 and -100 for the two that wrapped.
        Assert.Equal(new float[] { 0, 100, 200, -200, -100 }, Enumerable.Range(0, 5).Select(i => list.transform.Cast<Transform>().ElementAt(i).localPosition.x));
        Assert.Equal(1, Host.Find("Item0").transform.localScale.x, 3);
        // Item2 lies 200 from the centre, far enough out on the scaling curve to fall below 0.7.
        Assert.True(Host.Find("Item2").transform.localScale.x < 0.7f);
        // Simulates a drag: the pointer starts up at the origin, goes down, moves 60 to the right
        // over two frames and is then released.
        Host.Pointer(false, Vector2.zero);
        list.OnPointerDown(null);
        Host.Pointer(true, new Vector2(60, 0));
        Frames(2);
        Host.Pointer(false, new Vector2(60, 0));
        // After 240 frames the list is expected to have settled, with the nearest element within 5
        // of the centre.
        Frames(240);
        Assert.True(list.resting && Mathf.Abs(list.closestElement.rectTransform.anchoredPosition.x) < 5);
        // JumpToElement takes effect within two frames. ScrollToElement animates over 0.5 seconds,
        // so the test gives it 60 frames.
        list.JumpToElement(3);
        Frames(2);
        Assert.Equal("Item3", list.GetClosestElement().gameObject.name);
        list.ScrollToElement(1, 0.5f);
        Frames(60);
        Assert.Equal("Item1", list.GetClosestElement().gameObject.name);
        Assert.Contains("scroll", Host.TakeSounds());
        // vibration.onScroll is 1, so scrolling past elements should log a device vibrate(1).
        Assert.Contains("[device] vibrate(1)", Log);
        list.AddElement((RectTransform)Make<Image>("Item5", list.transform).transform);
        list.RemoveElement(Host.Find("Item0"));
        Object.Destroy(Host.Find("Item1"));
        Frames(2);
        // Five elements, plus one added, minus one removed, minus one destroyed, leaves 4. The
        // destroyed element drops out of the list after the two frames.
        Assert.Equal(4, list.listElements.Count);
    }

    [Fact]
    public void InfiniScrollRect_WrapsRoundBothWays()
    {
        InfiniScrollRect list = Scroller();
        // Settling is turned off so that the scroll values set here are not pulled back to an
        // element.
        list.moveToClosestElement = false;
        // One spacing of 100 moves the order forward by one step, from "3 4 0 1 2" to "2 3 4 0 1".
        list.scrollValue += 100;
        Frames(2);
        Assert.Equal("2 3 4 0 1", Order(list));
        // Going back 200 moves it two steps the other way, giving "4 0 1 2 3".
        list.scrollValue -= 200;
        Frames(2);
        Assert.Equal("4 0 1 2 3", Order(list));
    }

    [Fact]
    public void PrefabSpawner_SpawnsWhenAskedWithTheChosenTransform()
    {
        Transform prefab = new GameObject("Prefab").transform;
        prefab.position = new Vector3(1, 2, 3);
        prefab.localScale = Vector3.one * 3;
        PrefabSpawner spawner = Make<PrefabSpawner>("Spawner");
        spawner.transform.position = new Vector3(5, 0, 0);
        spawner.transform.localScale = Vector3.one * 2;
        (spawner.prefab, spawner.prefabList, spawner.position, spawner.scale, spawner.setSparent) = (prefab, new[] { prefab }, PrefabSpawner.TransformType.Original, PrefabSpawner.TransformType.Spawner, true);
        // With the default spawn type, activating the spawner is expected to make one clone
        // immediately.
        spawner.gameObject.SetActive(true);
        Transform spawned = Host.Find("Prefab(Clone)").transform;
        Assert.Same(spawner.transform, spawned.parent);
        Near(new Vector3(1, 2, 3), spawned.position);
        // The clone's world scale matches the spawner's (2, 2, 2). It is neither the prefab's 3
        // nor a product of the two scales.
        Near(new Vector3(2, 2, 2), spawned.lossyScale);
        // Reset puts the clone at the world origin with a local scale of one.
        spawner.position = spawner.scale = PrefabSpawner.TransformType.Reset;
        spawner.setSparent = false;
        Near(Vector3.zero, spawner.Spawn(0).position);
        Near(Vector3.one, spawner.Spawn().localScale);
        // Spawn with an index reads prefabList, which has one entry, so indices 1 and -1 are out
        // of range and return null.
        Assert.Null(spawner.Spawn(1));
        Assert.Null(spawner.Spawn(-1));
        PrefabSpawner onStart = Make<PrefabSpawner>("OnStart");
        (onStart.prefab, onStart.spawn) = (prefab, PrefabSpawner.SpawnType.OnStart);
        onStart.gameObject.SetActive(true);
        // One clone from the first activation and two from the Spawn calls make 3. The OnStart
        // spawner has not spawned anything yet.
        Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Prefab(Clone)"));
        Frames(1);
        // Its spawn happens on the first frame after activation, when Start runs, which brings the
        // count to 4.
        Assert.Equal(4, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Prefab(Clone)"));
    }

    [Fact]
    public void DestroyAfterTime_RemovesItsObjectOnScaledOrUnscaledTime()
    {
        DestroyAfterTime scaled = Make<DestroyAfterTime>("Scaled"), unscaled = Make<DestroyAfterTime>("Unscaled");
        scaled.time = unscaled.time = 0.5f;
        unscaled.useUnscaledTime = true;
        scaled.gameObject.SetActive(true);
        unscaled.gameObject.SetActive(true);
        // At half time scale the scaled timer advances half as fast. The asserts need the unscaled
        // timer to run out within these 40 frames while the scaled one outlasts them.
        Time.timeScale = 0.5f;
        Frames(40);
        Time.timeScale = 1;
        // Casting a destroyed Unity object to bool gives false, so the tuple reads as alive and
        // destroyed.
        Assert.Equal((true, false), ((bool)scaled, (bool)unscaled));
        Frames(20);
        Assert.False(scaled);
    }

    static ExtendedRigidbody Body(params ExtendedRigidbody.CollisionFeedback[] sets)
    {
        // A 10 by 1 by 10 floor centred at y = -0.5 has its top face at y = 0.
        new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        Host.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
        ExtendedRigidbody body = Make<ExtendedRigidbody>("Body");
        body.gameObject.AddComponent<BoxCollider>();
        // A unit box at y = 0.55 has its bottom 0.05 above the floor.
        body.transform.position = new Vector3(0, 0.55f, 0);
        body.collisionSets = sets;
        body.gameObject.SetActive(true);
        // Gravity is turned off so that the body hits the floor at the 4 units per second set
        // here, which is the impact the feedback bands are matched against.
        body.body.useGravity = false;
        body.body.velocity = new Vector3(0, -4, 0);
        Frames(3);
        return body;
    }

    static ExtendedRigidbody.CollisionFeedback Set(float min, float max, string sound) => new ExtendedRigidbody.CollisionFeedback
    {
        minImpact = min, maxImpact = max, sounds = new[] { Clip(sound) }, effectPrefabs = new GameEffect[0]
    };

    [Fact]
    public void ExtendedRigidbody_FeedbackByImpactBandAsleepAtStartAndSpinLimit()
    {
        GameEffect effect = Make<GameEffect>("Effect");
        ExtendedRigidbody.CollisionFeedback hard = Set(3, 5, "hard");
        (hard.volume, hard.effectPrefabs, hard.alignEffectToSurface, hard.vibrationType) = (0.5f, new[] { effect }, true, ExtendedRigidbody.ImpactVibration.Large);
        // The bands are soft 0–3, hard 3–5 and a 0–0 catch-all. An impact of 4 matches only hard,
        // and the later catch-all does not also play.
        ExtendedRigidbody body = Body(Set(0, 3, "soft"), hard, Set(0, 0, "any"));
        Assert.Equal(new[] { "hard" }, Host.TakeSounds());
        Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Single().volume);
        Transform spawned = Host.Find("Effect(Clone)").transform;
        // The effect is expected to appear at the contact point on the floor surface. Because it
        // is aligned to the surface, its up axis follows the floor normal.
        Assert.Equal(0, spawned.position.y, 1);
        Near(Vector3.up, spawned.up);
        // The Large vibration type reaches the device as vibrate(3).
        Assert.Contains("[device] vibrate(3)", Log);
        Assert.Equal(60, body.body.maxAngularVelocity);
        ExtendedRigidbody sleeper = Make<ExtendedRigidbody>("Sleeper");
        // A body marked as sleeping is expected to stay at y = 5 through 10 frames instead of
        // moving.
        sleeper.sleeping = true;
        sleeper.transform.position = Vector3.up * 5;
        sleeper.gameObject.SetActive(true);
        Frames(10);
        Assert.Equal(5, sleeper.transform.position.y);
    }

    [Theory]
    [InlineData(4, 10, false)]
    [InlineData(0, 4, false)]
    [InlineData(3.9f, 4.1f, true)]
    [InlineData(0, 0, true)]
    public void ExtendedRigidbody_BandsLeaveOutTheirEdgesAndOnlyTheFirstMatchPlays(float min, float max, bool plays)
    {
        // The impact is 4. The bands 4–10 and 0–4 each have 4 on an edge, so they leave it out and
        // the catch-all plays. The band 3.9–4.1 contains 4. A 0–0 band listed first matches any
        // impact.
        Body(Set(min, max, "band"), Set(0, 0, "any"));
        Assert.Equal(new[] { plays ? "band" : "any" }, Host.TakeSounds());
    }

    [Fact]
    public void Item_IsPickedUpWithinItsRadius()
    {
        Boot();
        Item near = new GameObject("Near", typeof(Item)).GetComponent<Item>(), far = new GameObject("Far", typeof(Item)).GetComponent<Item>();
        // The two items sit 0.9 and 1.1 ahead of the player, so the pickup radius is expected to
        // lie between those two distances.
        near.transform.position = Player.transform.position + new Vector3(0, 0, 0.9f);
        far.transform.position = Player.transform.position + new Vector3(0, 0, 1.1f);
        Frames(3);
        // The near item is destroyed on pickup, so it reads false, while the far one survives.
        Assert.Equal((false, true), ((bool)near, (bool)far));
    }

    [Fact]
    public void Vibration_ReachesTheDeviceOnlyWhileEnabledExceptCancel()
    {
        Vibration.Vibrate();
        Vibration.Vibrate(50);
        Vibration.Vibrate(new long[] { 0, 100 }, -1);
        Vibration.Notification(IosTapticFeedback.NotificationFeedback.Warning);
        Vibration.Impact(IosTapticFeedback.ImpactFeedback.Medium);
        Vibration.Impact(1, true);
        // After this, Vibrate and Notification reach nothing. Only Cancel still gets through to
        // the device.
        Vibration.enabled = false;
        Vibration.Vibrate(70);
        Vibration.Notification(0);
        Vibration.Cancel();
        // Four of the calls made while enabled each produce a line, two of the three typed calls
        // produce vibrate(2), and the Cancel made while disabled adds the final cancel().
        Assert.Equal("vibrate() vibrate(50) vibrate([0, 100], -1) vibrate(2) vibrate(2) cancel()",
            string.Join(" ", Log.Split('\n').Where(l => l.StartsWith("[device] ")).Select(l => l.Substring(9).Trim())));
    }

    [Fact]
    public void Helpers_RoundTripsAllowedTypesAndRefusesOthers()
    {
        var data = new Dictionary<string, int[]> { ["flips"] = new[] { 1, 2 } };
        string text = Helpers.BinaryFormatterExtensions.SerializeToString(data);
        Assert.Equal(data, Helpers.BinaryFormatterExtensions.DeserializeFromString<Dictionary<string, int[]>>(text));
        Assert.Equal(ChallengeType.totalFlips, Helpers.BinaryFormatterExtensions.DeserializeFromString<ChallengeType>(Helpers.BinaryFormatterExtensions.SerializeToString(ChallengeType.totalFlips)));
        string outside = Helpers.BinaryFormatterExtensions.SerializeToString(new Payload());
        // Decodes the Base64, renames the type inside the serialized text so it no longer resolves
        // to any type, and encodes the result again.
        string unknown = Convert.ToBase64String(Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(Convert.FromBase64String(outside)).Replace("Payload", "Paylaod")));
        // A list of delegates is also expected to be refused, even when it is empty.
        string action = Helpers.BinaryFormatterExtensions.SerializeToString(new List<Action> { });
        foreach (string refused in new[] { outside, unknown, action })
            Assert.Throws<SerializationException>(() => Helpers.BinaryFormatterExtensions.DeserializeFromString<object>(refused));
    }

    [Fact]
    public void Prefs_BoolsAndStoredTimes()
    {
        // A key that was never set returns the given default.
        Assert.True(Prefs.GetBool("Missing", true));
        Prefs.SetBool("Flag", false);
        // The stored false is read back as false, even when the default passed in is the int 1.
        Assert.False(Prefs.GetBool("Flag", 1));
        DateTime stored = DateTime.Now.AddDays(-2);
        PlayerPrefs.SetString("Time", stored.ToBinary().ToString());
        // TimeFromBinary parses the text written by DateTime.ToBinary and returns exactly the
        // stored time.
        Assert.Equal(stored, Prefs.TimeFromBinary("Time"));
        // A missing key is expected to give the current time.
        Assert.True((DateTime.Now - Prefs.TimeFromBinary("Unset")).TotalSeconds < 5);
        Assert.True((DateTime.Now - DateTime.FromBinary(long.Parse(Prefs.CurrentBinaryTimeString()))).TotalSeconds < 5);
    }

    [Fact]
    public void Rand_ChancesAndPointsInABox()
    {
        // A chance of 1 always passes and a chance of 0 never does.
        Assert.True(Rand.Bool(1) && !Rand.Bool(0));
        Transform box = new GameObject("Box").transform;
        box.position = new Vector3(10, 0, 0);
        box.localScale = new Vector3(2, 2, 2);
        // The argument is the full size of the box, so (2, 4, 6) gives half extents of (1, 2, 3).
        Vector3[] inBox = Enumerable.Range(0, 200).Select(_ => Rand.RandomInsideBox(new Vector3(2, 4, 6))).ToArray();
        // The transform's scale of 2 acts as the box size around its position, so each offset
        // should stay within ±1.
        Vector3[] inTransform = Enumerable.Range(0, 200).Select(_ => Rand.RandomInsideTransform(box) - box.position).ToArray();
        foreach ((Vector3[] points, Vector3 half) in new[] { (inBox, new Vector3(1, 2, 3)), (inTransform, Vector3.one) })
        {
            // Inside the box and spread through it: on every axis some points reach its outer fifth.
            Vector3 reach = new Vector3(points.Max(p => Mathf.Abs(p.x)), points.Max(p => Mathf.Abs(p.y)), points.Max(p => Mathf.Abs(p.z)));
            Assert.True(reach.x <= half.x && reach.y <= half.y && reach.z <= half.z);
            Assert.True(reach.x > 0.8f * half.x && reach.y > 0.8f * half.y && reach.z > 0.8f * half.z);
        }
    }

    [Fact]
    public void GOInstantiate_TheClonesAwakeWaitsForTheCallback()
    {
        Probe source = new GameObject("Source", typeof(Probe)).GetComponent<Probe>();
        // Instantiate copies the field values of the source, which are false at this point. A
        // clone that reads true has therefore run its own Awake.
        source.awoken = false;
        bool awokenInCallback = true;
        Probe clone = GO.Instantiate(source, c => awokenInCallback = c.awoken);
        // Inside the callback the clone has not woken yet. By the time Instantiate returns it has,
        // and the source is still active.
        Assert.Equal((false, true, true), (awokenInCallback, clone.awoken, source.gameObject.activeSelf));
        source.gameObject.SetActive(false);
        // A clone of an inactive source comes out inactive, and the source stays inactive.
        Assert.False(GO.Instantiate(source).gameObject.activeSelf || source.gameObject.activeSelf);
    }

    [Fact]
    public void TouchControls_APointerOverAGraphicIsBlocked()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        RectTransform image = (RectTransform)new GameObject("Image", typeof(Image)).transform;
        (image.anchoredPosition, image.sizeDelta) = (new Vector2(100, 100), new Vector2(50, 50));
        Host.Pointer(false, new Vector2(110, 90));
        Assert.True(TouchControls.IsPointerBlocked());
        Host.Pointer(false, new Vector2(200, 90));
        Assert.False(TouchControls.IsPointerBlocked());
    }

    [Fact]
    public void JumpRampMathAndCurves_AsTheGameUsesThem()
    {
        Boot();
        JumpRamp ramp = new GameObject("Ramp", typeof(JumpRamp)).GetComponent<JumpRamp>();
        ramp.direction = ramp.transform;
        // A pitch of -30° tilts the ramp's forward axis 30° upward.
        ramp.transform.rotation = Quaternion.Euler(-30, 0, 0);
        Rigidbody body = Player.GetComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 10);
        ramp.Use();
        // 8.66 is 10·cos 30°, the forward part along the ramp. The upward part the test expects is
        // 7.5.
        Near(new Vector3(0, 7.5f, 8.66f), body.velocity);
        body.velocity = new Vector3(0, 0, 10);
        // A second Use leaves the velocity unchanged, so a ramp launches the boat only once.
        ramp.Use();
        Near(new Vector3(0, 0, 10), body.velocity);
        // 1250 with two decimals gives "1.25K", 999 stays below the first suffix, 1,520,000 with
        // one decimal gives "1.5M", and 12.3 with none gives "12".
        Assert.Equal(("1.25K", "999", "1.5M", "12"), (Math.GetNumberWithSuffix(1250, 2), Math.GetNumberWithSuffix(999, 2), Math.GetNumberWithSuffix(1520000, 1), Math.GetNumberWithSuffix(12.3, 0)));
        AnimationCurve curve = Curves.CreateSmoothCurve();
        Assert.Equal((0f, 0.5f, 1f), (curve.Evaluate(0), curve.Evaluate(0.5f), curve.Evaluate(1)));
        // An ease-in-out curve: it passes through (0, 0), (0.5, 0.5) and (1, 1), sits below the
        // diagonal in its first half and above it in its second.
        Assert.True(curve.Evaluate(0.25f) < 0.25f && curve.Evaluate(0.75f) > 0.75f);
    }
}
