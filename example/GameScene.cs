// The Game scene as the Unity editor would hold it, built in code: blank placeholder art (no
// sprites, no meshes) and silent clips. Screen() prints what the player would see.
using System;
using System.Linq;
using System.Text;
using Rennotra.Math;
using Rennotra.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Layer index, not a mask: 31 turns it into 1 &lt;&lt; 4 = 16, and CrashDetector tests a
    /// collider's layer against that mask.
    /// </summary>
    public const int waterLayer = 4;

    public static void Build()
    {
        // Templates parented under this inactive object do not run their scripts until a copy is
        // instantiated under an active parent.
        GameObject prefabs = Obj("Prefabs", null);
        prefabs.SetActive(false);

        // The world: water, camera, boat and track.
        Box("Water", null, new Vector3(0, -5, 0), new Vector3(400, 10, 400000)).gameObject.layer = waterLayer;
        GameObject rig = Obj("CameraRig", null, typeof(GameCamera), typeof(Animator));
        // Scene objects built in code get no inspector wiring, so references like this are set by
        // hand.
        rig.GetComponent<GameCamera>().anim = rig.GetComponent<Animator>();
        // The camera sits 3 up and 8 behind the rig. GameCamera only moves the rig's z, so this
        // offset is kept while following.
        Obj("MainCamera", rig.transform, typeof(Camera)).transform.localPosition = new Vector3(0, 3, -8);

        // Sound, Tutorial and Challanges share the manager object. BuildGui later reads Tutorial
        // from it.
        GameObject manager = Obj("GameManager", null, typeof(GameManager), typeof(Sound), typeof(Tutorial), typeof(Challanges));
        GameManager gameManager = manager.GetComponent<GameManager>();
        gameManager.waterLayer = 1 << waterLayer;
        // The default skin has no challenge, so it is never recorded. Speedboat is recorded once
        // the best flips in one jump reaches 1.
        gameManager.shipSkins = new[] { Skin(Var.defaultShipName, prefabs, ChallengeType.none, 0), Skin("Speedboat", prefabs, ChallengeType.bestFlipsInJump, 1) };
        Sound sound = manager.GetComponent<Sound>();
        sound.click = Clip("click"); sound.coinExplosion = Clip("coinExplosion"); sound.takeOff = Clip("takeOff");
        sound.perfectSound = Clip("perfect"); sound.confettiBurst = Clip("confettiBurst");
        // The two loops last 2 s, and every other clip takes Clip's 0.5 s default.
        sound.waterSound = Clip("water", 2); sound.midAir = Clip("midAir", 2);
        sound.flips = new[] { Clip("flip1"), Clip("flip2"), Clip("flip3") };
        sound.drownSounds = new[] { Clip("drown1"), Clip("drown2") };
        sound.touchWaterSounds = new[] { Clip("touchWater1"), Clip("touchWater2") };

        // The boat and the track get only their templates from the container. BuildGui also needs
        // the manager for the tutorial hint.
        BuildBoat(prefabs.transform);
        BuildTrack(prefabs.transform);
        BuildGui(prefabs.transform, manager);
        // UI buttons receive pointer events only through an EventSystem in the scene.
        Obj("EventSystem", null, typeof(EventSystem));
    }

    static void BuildBoat(Transform prefabs)
    {
        // Created at the scene root, not among the templates, so the boat is live from the start.
        GameObject boat = Obj("Boat", null, typeof(Rigidbody), typeof(BoxCollider), typeof(GameSound), typeof(PlayerControl), typeof(CrashDetector));
        // With a collider 0.5 high, y 0.25 puts the hull's bottom exactly on the water surface at
        // y 0.
        boat.transform.position = new Vector3(0, 0.25f, 0);
        boat.GetComponent<BoxCollider>().size = new Vector3(1, 0.5f, 2.5f);
        // This AudioSource exists because GameSound requires one.
        boat.GetComponent<AudioSource>().clip = Clip("engine", 2);
        Rigidbody body = boat.GetComponent<Rigidbody>();
        body.mass = 0.1f;
        body.drag = 0.3f;
        body.angularDrag = 2;
        // Caps spin at 4.5 rad/s, so one full flip takes at least 2π / 4.5 ≈ 1.4 s.
        body.maxAngularVelocity = 4.5f;

        PlayerControl player = boat.GetComponent<PlayerControl>();
        player.baseNormalSpeed = 8;
        player.baseFastSpeed = 14;
        player.acceleration = 4;
        player.front = Obj("FrontProbe", boat.transform).transform;
        player.back = Obj("BackProbe", boat.transform).transform;
        player.graphicsHolder = Obj("Graphics", boat.transform).transform;
        player.localParticleSpace = Obj("Particles", boat.transform).transform;
        player.sinkingParticles = Add<ParticleSystem>("Sinking", player.localParticleSpace);
        player.backWaveParticles = Add<ParticleSystem>("BackWave", player.localParticleSpace);
        player.perfectParticles = Add<ParticleSystem>("PerfectParticles", player.localParticleSpace);
        // Each GameSound brings its own AudioSource, so the water and mid-air loops can play
        // alongside the engine.
        player.waterSource = Add<GameSound>("WaterSound", boat.transform);
        player.midAirSource = Add<GameSound>("MidAirSound", boat.transform);
        // A lifetime of 0 adds no DestroyAfterTime, so front wave copies stay. Each splash copy
        // removes itself after 1 s.
        player.frontWaveParticlesPrefab = Effect("FrontWave", prefabs, 0);
        player.smallSplashPrefab = Effect("SmallSplash", prefabs, 1);
        player.perfectSplashPrefab = Effect("PerfectSplash", prefabs, 1);
        player.bigSplashPrefab = Effect("BigSplash", prefabs, 1);
        // Unlike the splashes, this effect lives under the boat. It is switched off until needed,
        // not instantiated.
        player.levelUpEffect = Effect("LevelUpConfetti", boat.transform, 2);
        player.levelUpEffect.gameObject.SetActive(false);
    }

    static void BuildTrack(Transform prefabs)
    {
        GenerateTrack track = Add<GenerateTrack>("Track", null);
        track.skyGradient = Add<SpriteRenderer>("Sky", track.transform);
        track.trackParent = Obj("TrackParent", track.transform).transform;
        // The track root starts 30 units behind the boat's starting z of 0.
        track.trackParent.position = new Vector3(0, 0, -30);
        track.cloudParent = Obj("Clouds", track.transform).transform;
        track.objectAppearCurve = Curves.CreateSmoothCurve();

        // The ramp is a 4 × 0.4 × 6 box. Its direction is its own transform, so copies keep the
        // rotation they are placed with.
        track.jumpRampPrefab = Box("JumpRamp", prefabs, Vector3.zero, new Vector3(4, 0.4f, 6)).gameObject.AddComponent<JumpRamp>();
        track.jumpRampPrefab.direction = track.jumpRampPrefab.transform;
        track.finishLinePrefab = Add<FinishLine>("FinishLine", prefabs);
        // The ramp piece is 40 long. Per buffersNeeded, two plain pieces must follow it.
        TrackScript ramp = Piece("RampPiece", prefabs, 40);
        ramp.buffersNeeded = 2;
        ramp.rampPoints = new[] { Obj("RampPoint", ramp.transform).transform };
        // The ramp sits midway along the piece, at z 20 of 40, raised 0.6.
        ramp.rampPoints[0].localPosition = new Vector3(0, 0.6f, 20);
        // A negative rotation about x pitches the forward side upward by 20°, so the ramp launches
        // the boat.
        ramp.rampPoints[0].localRotation = Quaternion.Euler(-20, 0, 0);
        // The ramp piece is listed after the 20-long plain piece.
        track.trackPieces = new[] { Piece("PlainPiece", prefabs, 20), ramp };

        Cloud cloud = Add<Cloud>("Cloud", prefabs);
        WaterDock dock = Add<WaterDock>("Dock", prefabs);
        // Canyon passes a null dock, so only Lagoon has one. Both levels share the same cloud
        // template.
        track.levels = new[]
        {
            Level("Lagoon", prefabs, new Color(0.55f, 0.8f, 0.95f), new Color(0.1f, 0.5f, 0.7f), dock, cloud),
            Level("Canyon", prefabs, new Color(0.95f, 0.6f, 0.4f), new Color(0.2f, 0.4f, 0.5f), null, cloud)
        };
    }

    static void BuildGui(Transform prefabs, GameObject manager)
    {
        GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(GuiControl));
        // With a 1080 × 1920 size, the anchored position (540, 960) is the screen middle that
        // Program's hold and release use.
        Place(canvas.transform, 540, 960, 1080, 1920);
        GuiControl gui = canvas.GetComponent<GuiControl>();
        gui.mainCanvas = canvas.GetComponent<Canvas>();
        // The bar runs from red at key 0 to green at key 1.
        gui.fuelGradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.9f, 0.2f, 0.1f), 0), new GradientColorKey(new Color(0.2f, 0.9f, 0.3f), 1) } };
        gui.crash = new Sprite();
        gui.noFuel = new Sprite();
        gui.fadeImage = Ui<Image>("Fade", canvas.transform, 0, 0);
        gui.fadeAnimator = gui.fadeImage.gameObject.AddComponent<Animator>();
        // Kept inactive under the canvas. Its 2 s DestroyAfterTime is the same lifetime the boat's
        // confetti gets.
        gui.levelUpEffect = Effect("LevelUpEffect", canvas.transform, 2);
        gui.levelUpEffect.gameObject.SetActive(false);
        // The coin template lives among the inactive prefabs and gets an Image so each copy draws.
        gui.coinParticle = Ui<CoinParticle>("Coin", prefabs, 0, 0);
        gui.coinParticle.gameObject.AddComponent<Image>();

        // y 860 sits 100 below the top edge of the 1920-high canvas, whose edge is 960 from the
        // centre.
        Transform top = Ui<CanvasGroup>("TopPanel", canvas.transform, 0, 860).transform;
        gui.topPanelBackgroundGroup = top.GetComponent<CanvasGroup>();
        gui.cashText = Label("Cash", top, -400, 0);
        gui.cashAnimator = gui.cashText.gameObject.AddComponent<Animator>();
        gui.stageText = Label("Stage", top, 0, 0);
        gui.fuelFill = Ui<Image>("FuelBar", top, 300, 0);
        gui.fuelPercentageText = Label("FuelPercent", top, 450, 0);
        gui.distanceSlider = Ui<Slider>("StageProgress", top, 0, -80);

        Transform main = Screen<MenuScreen>("MainScreen", canvas.transform).transform;
        Btn("Play", main, 0, -300, gui.StartGame);
        // Btn returns the button, so a second listener is added here. It runs after OpenShopButton
        // and opens the Shop screen by name.
        Btn("Shop", main, 400, -800, gui.OpenShopButton).onClick.AddListener(() => MenuScreen.Open("Shop"));
        // The rectTransform extension casts the Image's transform. This works because Ui created
        // it with a RectTransform.
        gui.upgradeBackground = Ui<Image>("UpgradeBackground", main, 0, -500).rectTransform();
        gui.boatButtonPanel = Obj("BoatButtons", main, typeof(RectTransform)).GetComponent<RectTransform>();
        gui.coinButtonPanel = Obj("CoinButtons", main, typeof(RectTransform)).GetComponent<RectTransform>();
        // true selects the boat panel and false the coins panel.
        Btn("Boats", gui.boatButtonPanel, -200, -400, () => gui.SwitchPanel(true));
        Btn("Coins", gui.coinButtonPanel, 200, -400, () => gui.SwitchPanel(false));
        Transform panels = Obj("UpgradePanels", main, typeof(RectTransform)).transform;
        gui.boatPanel = Obj("BoatPanel", panels, typeof(RectTransform)).GetComponent<RectTransform>();
        gui.coinsPanel = Obj("CoinsPanel", panels, typeof(RectTransform)).GetComponent<RectTransform>();
        Upgrade("FuelTank", gui.boatPanel, UpgradeButton.Upgrade.fuelTank, true, -200);
        Upgrade("Speed", gui.boatPanel, UpgradeButton.Upgrade.speed, true, 200);
        Upgrade("FlipCoins", gui.coinsPanel, UpgradeButton.Upgrade.flipCoins, false, -200);
        Upgrade("OfflineCoins", gui.coinsPanel, UpgradeButton.Upgrade.offlineCoins, false, 200);
        gui.freeUpgradeButton = Obj("FreeUpgrade", main, typeof(RectTransform));
        Btn("AddCoins", main, -400, 300, gui.AddCoinsCheat);
        // Each tap passes the negation of the current flag, so the cheat toggles on every press.
        // The same holds for Godmode below.
        Btn("Perfect", main, -400, 200, () => gui.TogglePerfectCheat(!Cheats.alwaysPerfect));
        Btn("Godmode", main, -400, 100, () => gui.ToggleGodmodeCheat(!Cheats.godmode));
        Btn("ResetProgress", main, -400, 0, gui.ResetProgress);
        Btn("MediationSuite", main, -400, -100, gui.ShowMediationSuite);
        // The assignment expression returns the new value, so the switch graphic shows the state
        // just set.
        Switch("SoundSwitch", main, 400, 300, () => Rennotra.Prefs.soundEnabled = !Rennotra.Prefs.soundEnabled);
        Switch("MusicSwitch", main, 400, 200, () => Rennotra.Prefs.musicEnabled = !Rennotra.Prefs.musicEnabled);
        Switch("AudioSwitch", main, 400, 100, () => Audio.enabled = !Audio.enabled);
        Switch("VibrationSwitch", main, 400, 0, () => Vibration.enabled = !Vibration.enabled);

        Transform inGame = Screen<MenuScreen>("InGame", canvas.transform).transform;
        gui.distanceText = Label("Distance", inGame, 0, 700);
        gui.bestDistanceCrown = Ui<Image>("Crown", inGame, 150, 700).gameObject;
        gui.followTextParent = Ui<CanvasGroup>("FlipPopup", inGame, 0, 300).gameObject;
        gui.followTextCanvasGroup = gui.followTextParent.GetComponent<CanvasGroup>();
        gui.followText = Label("FlipCoinsGained", gui.followTextParent.transform, 0, 0);
        gui.perfectText = Label("PerfectText", inGame, 0, 200);
        // The CanvasGroup lets the text be faded, and Visible reads its alpha.
        gui.perfectText.gameObject.AddComponent<CanvasGroup>();
        gui.fuelText = Label("FuelGain", inGame, 300, 700);
        gui.stageCompleteText = Label("StageComplete", inGame, 0, 500).gameObject.AddComponent<CanvasGroup>();
        // Fixed text, unlike the other labels, so Screen lists it whenever its group's alpha is
        // above 0.
        gui.OutOfGas = Label("OutOfGas", inGame, 0, 0, "OUT OF GAS!").gameObject.AddComponent<CanvasGroup>();
        gui.followPopup = Ui<CanvasGroup>("FollowPopup", inGame, 0, 100);
        gui.followPopup.gameObject.AddComponent<Image>();
        gui.followPopupText = Label("FollowPopupText", gui.followPopup.transform, 0, 0);
        Tutorial tutorial = manager.GetComponent<Tutorial>();
        // The tutorial hint lives on the in-game screen but is handed to the Tutorial on the
        // manager object.
        tutorial.holdHint = Label("HoldHint", inGame, 0, -200, "HOLD TO FLIP!").gameObject;

        Transform gameOver = Screen<MenuScreen>("GameOver", canvas.transform).transform;
        gui.GameOverDistance = Label("GameOverDistance", gameOver, 0, 400);
        gui.GameOverTotalScore = Label("GameOverScore", gameOver, 0, 300);
        gui.bestDist = Label("BestDistance", gameOver, 0, 200);
        Btn("Collect", gameOver, -200, -300, gui.CollectPoints);
        gui.GameOverDoubleButton = Btn("Double", gameOver, 200, -300, gui.DoublePoints);
        // The amount label is a child of the Double button, so it shows and hides with it.
        gui.GameOverDoubleText = Label("DoubleAmount", gui.GameOverDoubleButton.transform, 0, 0);
        gui.gameOverCoinStart = Obj("CoinStart", gameOver, typeof(RectTransform)).transform;
        gui.gameOverCoinFinish = Obj("CoinFinish", gameOver, typeof(RectTransform)).transform;
        // The coin finish point (-400, 860) matches the cash label's place on the canvas: top
        // panel (0, 860) plus the label's (-400, 0). It sits under a screen placed at (0, 0).
        gui.gameOverCoinFinish.localPosition = new Vector3(-400, 860, 0);

        MenuScreen revive = Screen<MenuScreen>("RevivePopup", canvas.transform);
        // Only this screen clears closePreviousMenu. Every other screen keeps MenuScreen's own
        // value.
        revive.closePreviousMenu = false;
        gui.reviveBar = Ui<Image>("ReviveBar", revive.transform, 0, 200);
        Btn("Revive", revive.transform, 0, 0, gui.RevivePlayer);
        Btn("NoThanks", revive.transform, 0, -200, gui.CancelRevive);

        ShopMenu shop = Screen<ShopMenu>("Shop", canvas.transform);
        shop.canvasGroup = shop.gameObject.AddComponent<CanvasGroup>();
        // The shop starts fully transparent, and ShopMenu tweens this alpha on open and close. At
        // alpha 0, Visible hides every text under it from Screen.
        shop.canvasGroup.alpha = 0;
        Btn("CloseShop", shop.transform, 400, 800, gui.CloseShopButton);
    }

    /// <summary>The open screens, the texts the player can see, the fuel bar, and the game's state.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        // The `s &&` check uses Unity's object truth test, which drops screens already destroyed
        // before their names are read.
        screen.AppendLine("screens: " + string.Join(", ", MenuScreen.screens.Where(s => s && MenuScreen.IsOpen(s.name)).Select(s => s.name)));
        // Empty texts are skipped, as are texts under a CanvasGroup with alpha 0 anywhere up the
        // hierarchy.
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != "" && Visible(t.transform)))
            screen.AppendLine("  " + text.name + ": " + text.text);
        GuiControl gui = The.guiControl;
        // Fill and slider values run from 0 to 1 and print as whole percentages, so 0.456 shows as
        // "46%".
        screen.AppendLine("fuel bar: " + (gui.fuelFill.fillAmount * 100).ToString("F0") + "% | stage progress: " + (gui.distanceSlider.value * 100).ToString("F0") + "%"
            + (gui.bestDistanceCrown.activeInHierarchy ? " | best distance crown" : ""));
        GenerateTrack track = The.generateTrack;
        screen.AppendLine("world: level " + track.currentlevel.name + " | track laid to z " + track.endPoint.z.ToString("F0") + ", scenery to z " + track.envEndPoint.z.ToString("F0")
            + " | sky " + Camera.main.backgroundColor + " | clouds " + track.cloudParent.Cast<Transform>().Count() + " | skin " + string.Join(", ", The.playerControl.graphicsHolder.Cast<Transform>().Select(t => t.name)));
        Transform boat = The.playerControl.transform, graphics = The.playerControl.graphicsHolder;
        // Position comes from the graphics holder, while speed and pitch come from the boat's
        // root. eulerAngles.x reads from 0 to 360, so a small nose-up pitch prints near 360.
        screen.AppendLine("state: " + The.gameManager.gameState + " | boat z " + graphics.position.z.ToString("F1") + " y " + graphics.position.y.ToString("F2")
            + " speed " + boat.GetComponent<Rigidbody>().velocity.magnitude.ToString("F1") + " angle " + boat.rotation.eulerAngles.x.ToString("F0")
            + " | stage " + (Var.startingLevel + 1) + " | coins " + Var.totalScore);
        screen.AppendLine("sounds: " + string.Join(", ", Host.TakeSounds()));
        return screen.ToString();
    }

    /// <summary>
    /// Recursion climbs to the root, where a null parent ends with true. Any ancestor with a
    /// CanvasGroup at alpha 0 makes the result false.
    /// </summary>
    static bool Visible(Transform t) => !t || ((!t.GetComponent<CanvasGroup>() || t.GetComponent<CanvasGroup>().alpha > 0) && Visible(t.parent));

    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name, components);
        // false keeps the local position, rotation and scale as given. A null parent places the
        // object at the scene root.
        g.transform.SetParent(parent, false);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

    static T Ui<T>(string name, Transform parent, float x, float y) where T : Component
    {
        // The explicit RectTransform is what makes the cast in rectTransform succeed. Place on a
        // plain Transform would throw InvalidCastException.
        GameObject g = Obj(name, parent, typeof(RectTransform), typeof(T));
        // Every UI element starts at 300 × 80. Only the canvas gets a size of its own.
        Place(g.transform, x, y, 300, 80);
        return g.GetComponent<T>();
    }

    static RectTransform rectTransform(this Component c) => (RectTransform)c.transform;

    static void Place(Transform t, float x, float y, float width, float height)
    {
        t.rectTransform().anchoredPosition = new Vector2(x, y);
        t.rectTransform().sizeDelta = new Vector2(width, height);
    }

    static Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        Text label = Ui<Text>(name, parent, x, y);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        Button button = Ui<Button>(name, parent, x, y);
        // Without a Graphic such as this Image, the button has nothing to receive raycasts.
        button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A settings switch: shows on or off, and saves the settings with the game data.</summary>
    static void Switch(string name, Transform parent, float x, float y, Func<bool> toggle)
    {
        // The on state keeps SimpleButton's defaults, and the off state greys the text.
        SimpleButton button = Ui<SimpleButton>(name, parent, x, y);
        button.onState = new SimpleButton.ButtonStateData();
        button.offState = new SimpleButton.ButtonStateData { textColor = new Color(0.5f, 0.5f, 0.5f) };
        button.onClick.AddListener(() =>
        {
            // toggle() flips the setting and returns its new value. The graphics and the saved
            // data follow it on each click.
            button.SetToggleGraphics(toggle());
            Var.SaveData();
        });
    }

    static T Screen<T>(string name, Transform parent) where T : MenuScreen
    {
        // Screens are placed at the canvas centre and sized like any Ui element.
        T screen = Ui<T>(name, parent, 0, 0);
        screen.gameObject.AddComponent<Animator>();
        return screen;
    }

    static void Upgrade(string name, Transform panel, UpgradeButton.Upgrade upgrade, bool isBoat, float x)
    {
        // All four upgrade buttons share y -600 within their panel, and x separates each pair.
        UpgradeButton button = Ui<UpgradeButton>(name, panel, x, -600);
        button.upgrade = upgrade;
        button.isBoat = isBoat;
        button.button = button.gameObject.AddComponent<Button>();
        // Buy is wired to a Button added separately from the UpgradeButton component.
        button.button.onClick.AddListener(button.Buy);
        button.levelText = Label(name + "Level", button.transform, 0, 20);
        button.priceText = Label(name + "Price", button.transform, 0, -20);
    }

    /// <summary>
    /// Mono at 44100 samples per second: the default 0.5 s gives 22050 samples and 2 s gives 88200.
    /// No sample data is written.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size)
    {
        BoxCollider box = Add<BoxCollider>(name, parent);
        box.transform.localPosition = position;
        box.size = size;
        return box;
    }

    static ShipSkin Skin(string name, GameObject prefabs, ChallengeType challenge, double value)
    {
        ShipSkin skin = Obj(name, prefabs.transform, typeof(ShipSkin), typeof(Animator)).GetComponent<ShipSkin>();
        skin.animator = skin.GetComponent<Animator>();
        skin.challengeType = challenge;
        skin.challengeValue = value;
        skin.front = Obj("Front", skin.transform).transform;
        // Front and back sit at ±1.1 along z, inside the boat collider's 2.5 length (±1.25), and
        // 0.1 below the root.
        skin.front.localPosition = new Vector3(0, -0.1f, 1.1f);
        skin.back = Obj("Back", skin.transform).transform;
        skin.back.localPosition = new Vector3(0, -0.1f, -1.1f);
        return skin;
    }

    /// <summary>An effect with one particle system; with a lifetime, it removes itself after it.</summary>
    static GameEffect Effect(string name, Transform parent, float lifetime)
    {
        GameEffect effect = Add<GameEffect>(name, parent);
        effect.particleSystems = new[] { Add<ParticleSystem>("Particles", effect.transform) };
        // Only a positive lifetime adds DestroyAfterTime, so an effect built with 0 persists.
        if (lifetime > 0)
            effect.gameObject.AddComponent<DestroyAfterTime>().time = lifetime;
        return effect;
    }

    static TrackScript Piece(string name, Transform prefabs, float length)
    {
        TrackScript piece = Add<TrackScript>(name, prefabs);
        piece.endPoint = Obj("EndPoint", piece.transform).transform;
        // The next piece starts here, so the length sets each piece's spacing along z.
        piece.endPoint.localPosition = new Vector3(0, 0, length);
        return piece;
    }

    static levelData Level(string name, Transform prefabs, Color sky, Color water, WaterDock dock, Cloud cloud)
    {
        var level = new levelData { name = name, length = 10, tileLength = 50, dock = dock, clouds = new[] { cloud } };
        level.GradientBotColor = sky;
        // The top colour is halfway to white: Lagoon's (0.55, 0.8, 0.95) becomes (0.775, 0.9,
        // 0.975).
        level.GradientTopColor = Color.Lerp(sky, Color.white, 0.5f);
        level.waterColor = water;
        level.foamColor = level.shoreFoamColor = Color.white;
        // Shore and transition pieces are 50 long, the same as the level's tileLength.
        level.environment = Piece(name + "Shore", prefabs, 50);
        level.transition = Piece(name + "Transition", prefabs, 50);
        return level;
    }
}
