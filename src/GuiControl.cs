/*
 * Drives the game's on-screen interface and the flow of a run around it: the main menu with its
 * upgrade panels, the in-game HUD, the revive popup and the game-over screen. Saved values in Var,
 * and the other systems reached through The, are read and written here. A run goes StartGame, then
 * GameOver, which leads to ShowRevive or ShowGameOver. From the game-over screen, CollectPoints or
 * the doubling path plays a coin animation and then calls ResetGame, which banks the score and
 * reloads the scene. Heyzap rewarded and interstitial ads gate the revive, the score doubling and
 * a free upgrade offered every few games.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Heyzap;
using Rennotra.Math;

public class GuiControl : MonoBehaviour
{
    public CanvasGroup stageCompleteText;
    public Canvas mainCanvas;
    public Animator fadeAnimator;
    public Image fadeImage;
    public CanvasGroup OutOfGas;
    public Text fuelText, distanceText;
    public Text GameOverDistance, GameOverTotalScore;
    public Button GameOverDoubleButton;
    public Text GameOverDoubleText;
    public Text followPopupText;
    public CanvasGroup followPopup;
    [Header("Top Panel")]
    public CanvasGroup topPanelBackgroundGroup;
    public Image fuelFill;
    public Text fuelPercentageText;
    public Slider distanceSlider;
    public Text cashText;
    public Gradient fuelGradient;
    public Sprite crash, noFuel;
    public Text bestDist;
    public Text perfectText;
    public Text stageText;
    public GameObject followTextParent;
    public Text followText;
    public CanvasGroup followTextCanvasGroup;
    [Header("GameOver Coin Fly Effect")]
    public Transform gameOverCoinStart, gameOverCoinFinish;
    public CoinParticle coinParticle;
    [Header("GameOver End of Game")]
    public GameObject bestDistanceCrown;
    [HideInInspector] public bool collected;
    bool reviveShown;
    public Image reviveBar;
    int closePerfectID = -1, reviveID = -1;
    [Header("Upgrade Menu")]
    public RectTransform upgradeBackground;
    public RectTransform boatButtonPanel, coinButtonPanel;
    public RectTransform boatPanel, coinsPanel;
    public GameEffect levelUpEffect;
    public Animator cashAnimator;
    public GameObject freeUpgradeButton;
    int oldScore;
    internal bool fading;
    private int gamesToFreeUpgrade = 5;
    private bool shouldAddFreeUpgrade = false, interstitialShown = false;
    private UpgradeButton freeUpgradeTargetButton;
    
    [HideInInspector]
    public ShopMenu shopMenu;

    /// <summary>
    /// Registers this object globally, builds the menu screens and loads saved data before Start
    /// reads any Var values.
    /// </summary>
    void Awake()
	{
        Application.targetFrameRate = 120;
        The.guiControl = this;
        MenuScreen.SetupMenuScreens(transform);
        shopMenu = (ShopMenu)MenuScreen.GetByName("Shop");
        Var.LoadData();
    }


    public void StartAds()
    {
        HeyzapAds.SetGdprConsent(true);
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    void Start()
    {
        stageCompleteText.alpha = 0;
        OutOfGas.alpha = 0;
        bestDistanceCrown.SetActive(false);
        followPopup.gameObject.SetActive(false);
        perfectText.gameObject.SetActive(false);
        MenuScreen.Open("MainScreen");

        CheckFreeUpgrade();
        Refresh();

		The.gameManager.gameState = gameState.mainMenu;

        // Caps the upgrade button panels at 1050 units wide. A 1200-wide canvas gives 1050, and a
        // 900-wide canvas keeps 900.
        boatButtonPanel.sizeDelta = new Vector2(Mathf.Min(mainCanvas.GetComponent<RectTransform>().sizeDelta.x, 1050), boatButtonPanel.sizeDelta.y);
        coinButtonPanel.sizeDelta = new Vector2(Mathf.Min(mainCanvas.GetComponent<RectTransform>().sizeDelta.x, 1050), coinButtonPanel.sizeDelta.y);

        distanceText.text = "0m";
        distanceSlider.value = 0;
    }

    public void AddDistance(float distance)
    {
        distanceText.text = distance.ToString() + "m";
    }

    /// <summary>
    /// Offers a free upgrade only after at least gamesToFreeUpgrade games. The candidates are
    /// buttons whose next level costs more than the player's total cash. One candidate is picked at
    /// random, and its panel is brought forward.
    /// </summary>
    void CheckFreeUpgrade()
    {
        if (Var.gameCount < gamesToFreeUpgrade) return;
        List<UpgradeButton> list = new List<UpgradeButton>();
        foreach (UpgradeButton button in FindObjectsOfType<UpgradeButton>())
        {
            if (Var.totalScore < Var.GetUpgradePrice(button.GetLevel()))
                list.Add(button);
        }

        if (list.Count > 0)
        {
            shouldAddFreeUpgrade = true;
            freeUpgradeTargetButton = list[Random.Range(0, list.Count)];
            SwitchPanel(freeUpgradeTargetButton.isBoat);
        }
    }

    void Update()
    {
        // The free upgrade set up by CheckFreeUpgrade is granted on the first frame a rewarded ad
        // is available while in the main menu. Clearing the flag makes it run once. Zeroing
        // gameCount means another five games must pass before the next offer.
        if (shouldAddFreeUpgrade && HZIncentivizedAd.IsAvailable() && The.gameManager.gameState == gameState.mainMenu)
        {
            shouldAddFreeUpgrade = false;
            Var.gameCount = 0;
            freeUpgradeTargetButton.AddFreeUpgrade();
            Var.SaveData();
        }
    }

    void LateUpdate()
    {
        if (shopMenu.gameObject.activeSelf)
        {
            // The top panel background fades inversely to the shop: a shop alpha of 0.25 gives
            // 0.75.
            topPanelBackgroundGroup.alpha = 1 - shopMenu.canvasGroup.alpha;
        }
        else
        {
            if (topPanelBackgroundGroup.alpha != 1)
                topPanelBackgroundGroup.alpha = 1;
        }
    }

    public void SwitchPanel(bool isBoat)
    {
		Audio.PlayClip(The.sound.click);
        if (isBoat)
        {
            upgradeBackground.localScale = new Vector3(1, 1, 1);
            boatPanel.SetAsLastSibling();
        }
        else
        {
            // A negative x scale mirrors the shared background horizontally for the coins side.
            // SetAsLastSibling draws the chosen panel above the other one.
            upgradeBackground.localScale = new Vector3(-1, 1, 1);
            coinsPanel.SetAsLastSibling();
        }
    }

    public void StartGame()
    {
        Var.firstRunInSession = false;
        followTextParent.SetActive(false);
        distanceText.text = "0 m";
        MenuScreen.Open("InGame");
        The.gameManager.gameState = gameState.gameplay;
        Var.SaveData();
        The.gameCamera.EngageFollow();
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game");
        The.playerControl.StartGame();
    }

    public void ResetGame()
    {
        // Banks the run's score into the total, and zeroes it so a later call adds nothing twice.
        fading = true;

        Var.totalScore += Var.score;
        Var.score = 0;
        MenuScreen.CloseAll();
        fadeAnimator.SetTrigger("FadeToBlack");
        // Interstitials alternate between games, because shouldShowInterstitial flips on each
        // counted reset. interstitialShown limits them to one per scene. When an ad is shown, this
        // call neither counts the game nor reloads the scene.
        if (HZInterstitialAd.IsAvailable() && Var.shouldShowInterstitial && !interstitialShown)
        {
            interstitialShown = true;
            HZInterstitialAd.ShowWithOptions(new HZShowOptions { Tag = "gameOver"});
        }
        else
        {
            Var.gameCount++;
            Var.shouldShowInterstitial = !Var.shouldShowInterstitial;
            Var.SaveData();
            // Waits briefly, using LeanTween's estimated time, then cancels every tween before
            // loading the scene so no pending callback outlives it.
            LeanTween.delayedCall(0.2f, () =>
            {
                LeanTween.cancelAll();
                SceneManager.LoadScene("Game");
            }).setUseEstimatedTime(true);
        }
    }

    public void CollectPoints()
    {
        // Guards against a second collection, whether from the collect button or the doubling
        // path.
        if (collected)
        {
            return;
        }
        Audio.PlayClip(The.sound.click);

        collected = true;

        LeanTween.value(gameObject, (float val) =>
        {
            GameOverTotalScore.text = val.ToString("F0");             
        }, Var.score, 0, 1.2f).setEaseOutQuad();

        // Spawns one coin per point, up to 50: a score of 120 gives 50 coins, and a score of 7
        // gives 7.
        StartCoroutine(CoinFlyEffect(gameOverCoinStart.position, true, Mathf.Min(50, Var.score)));
    }

    /// <summary>
    /// Spawns the coins, waits a second, then counts the cash label up from totalScore to
    /// totalScore plus score over half a second. If reset is true, it then calls ResetGame, which
    /// adds the score to the total.
    /// </summary>
    public IEnumerator CoinFlyEffect(Vector3 pos, bool reset, int coinsToShow = 30)
    {
        Audio.PlayClip(The.sound.coinExplosion);
        for (int i = 0; i < coinsToShow; i++)
        {
            var newCoin = Instantiate(coinParticle, pos, Quaternion.identity, transform);
            newCoin.target = gameOverCoinFinish;
            // The integer Random.Range gives a speed from 10 to 17. The z component is then forced
            // negative and tripled, and an upward kick of 0 to 14 is added.
            newCoin.velocity = Random.insideUnitSphere.normalized * Random.Range(10, 18);
            newCoin.velocity.z = -Mathf.Abs(newCoin.velocity.z);
            newCoin.velocity.z *= 3;
            newCoin.velocity.y += Random.Range(0, 15);
        }
        yield return new WaitForSeconds(1);
        float t = 0;

        int val = Var.totalScore;
        while (t < 1)
        {
            t += Time.deltaTime / 0.5f;
            val = (int)Mathf.Lerp(Var.totalScore, Var.totalScore + Var.score, t);
            cashText.text = Math.GetNumberWithSuffix(val, 2);
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
        if (reset)
        {
            ResetGame();
        }
    }

    public void DoublePoints()
    {
        if (collected)
        {
            return;
        }

        // Only requests the rewarded ad. The doubling itself happens in DoDoublePoints.
        HZIncentivizedAd.ShowWithOptions(new HZIncentivizedShowOptions { Tag = "double" }); 
    }

    public void DoDoublePoints()
    {
        Audio.PlayClip(The.sound.click);
        // Doubles before CollectPoints so the animation and the later ResetGame use the doubled
        // score. Clearing shouldShowInterstitial makes the coming ResetGame skip the interstitial
        // and flip the flag back to true.
        Var.score *= 2;
        CollectPoints();
        Var.shouldShowInterstitial = false;
    }

    /// <summary>
    /// Wipes the saved variables and the challenges file in persistentDataPath, then reloads the
    /// scene.
    /// </summary>
    public void ResetProgress()
    {
        Var.ResetData();

        string filePath = Application.persistentDataPath + "/challenges.bin";
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }

        SceneManager.LoadScene("Game");
    }

    public void GameOver(bool isCrash = true)
    {
        
        // In god mode the run never ends, and the game state is left unchanged.
        if(Cheats.godmode) { return; }
        The.gameManager.gameState = gameState.gameOver;

        // A revive is offered at most once per scene, only for a crash, only when a rewarded ad is
        // ready, and only below 70% fuel. For example, 30 of 100 fuel gives 0.3, so the revive is
        // shown.
        if (!reviveShown && HZIncentivizedAd.IsAvailable() && isCrash && (The.playerControl.fuelAmount / The.playerControl.fuelMax) < 0.7f)
        {
            ShowRevive();
        }
        else
        {
            LeanTween.delayedCall(1.8f, () => ShowGameOver(isCrash));
        }
    }

    public void ShowRevive()
    {

        // The popup opens after one second. Its bar then drains from 1 to 0 over five seconds,
        // coloured by the fuel gradient, and ends in CancelRevive unless DoRevive cancels it
        // first. reviveShown is set at once, so a second GameOver skips the revive.
        LeanTween.delayedCall(1, () =>
        {
            MenuScreen.Open("RevivePopup");
            reviveID = LeanTween.value(gameObject, (float val) =>
            {
                reviveBar.fillAmount = val;
                reviveBar.color = fuelGradient.Evaluate(val);
            }, 1, 0, 5f).setEaseOutQuad().setOnComplete(CancelRevive).id;
        });

        reviveShown = true;
    }

    public void ShowGameOver(bool isCrash = true)
    {
        if (isCrash)
        {
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Warning);
            Audio.PlayClip(The.sound.drownSounds[Random.Range(0, The.sound.drownSounds.Length)]);
        }
        else
        {
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
        }
        
        if (The.playerControl.totalFlipCount > Var.bestFlipsInRun)
        {
            Var.bestFlipsInRun = The.playerControl.totalFlipCount;
        }

        Var.totalFlips += The.playerControl.totalFlipCount;
        // Distances are shown and totalled at ten times the stored value, so a stored 37 reads as
        // 370m.
        Var.totalDistance += The.playerControl.distance * 10;
        GameOverDoubleButton.interactable = HZIncentivizedAd.IsAvailable();

		// Uses integer arithmetic, so the division by 10 truncates. A distance of 37 with 5 coins
		// per flip gives 185 / 10 = 18.
		Var.score = The.playerControl.distance * (int)Var.GetFlipCoins(Var.flipPointLevel) / 10;
        if(Var.score > Var.bestEndOfRunScore)
        {
            Var.bestEndOfRunScore = Var.score;
        }

        The.challanges.CheckGameOverChallanges();
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", Var.score);


        // Fades the engine sound to silence over one second.
        LeanTween.value(gameObject, (float val)=> 
        {
            The.playerControl.engineGameSound.volume = val;

        }, The.playerControl.engineGameSound.volume,0,1).setEaseInQuad();

        Var.bestDistance = Mathf.Max(Var.bestDistance, The.playerControl.distance);
        bestDist.text = (Var.bestDistance * 10f) + "m";
        GameOverDistance.text = (The.playerControl.distance * 10f) + "m";

        GameOverTotalScore.text = Math.GetNumberWithSuffix(Var.score, 2);
        GameOverDoubleText.text = Math.GetNumberWithSuffix(Var.score * 2, 2);

        MenuScreen.Open("GameOver");

        The.playerControl.GameOver();


        if (!Var.tutorialCompleted)
        {
            Var.tutorialCompleted = true;
        }
        Var.SaveData();
    }

    public void RevivePlayer()
    {
        HZIncentivizedAd.ShowWithOptions(new HZIncentivizedShowOptions { Tag = "revive" });
    }

    public void DoRevive()
    {
        // Cancelling reviveID stops the bar tween before it can call CancelRevive.
        The.playerControl.ResetPlayer();
        followPopup.alpha = 0;
        OutOfGas.alpha = 0;
        followPopup.GetComponent<Image>().color = Color.white;
        The.gameManager.gameState = gameState.gameplay;
        MenuScreen.Close("RevivePopup");
        LeanTween.cancel(reviveID);
    }

    public void CancelRevive()
    {
        OutOfGas.alpha = 0;
        MenuScreen.Close("RevivePopup");
        LeanTween.cancel(reviveID);
        // Cancels the bar tween in case this was pressed early, then shows the game over after
        // half a second as a crash.
        LeanTween.delayedCall(0.5f, () => ShowGameOver());
    }

    public void ShowMediationSuite()
    {
        HeyzapAds.ShowMediationTestSuite(); 
    }

    public enum FollowMessage { addFuel, outOfGas, flipCount };


    public void ShowFollowPopup(FollowMessage message, int value = 0)
    {
        switch (message)
        {
            case FollowMessage.addFuel:
                perfectText.gameObject.SetActive(true);
                // Cancels the pending fade-out so back-to-back perfect landings keep the text
                // visible.
                LeanTween.cancel(closePerfectID);
				LeanTween.value(gameObject, (float val) =>
				{
                    perfectText.GetComponent<CanvasGroup>().alpha = val;
				}, perfectText.GetComponent<CanvasGroup>().alpha, 1, 0.3f).setEaseOutQuad();
                string multiplierText = string.Empty;
                // The multiplier appears only above 1: a value of 3 gives "PERFECT x3!", while a
                // value of 1 gives "PERFECT !".
                if (value > 1) multiplierText = "x" + value;
                perfectText.text = "PERFECT " + multiplierText + "!";
                fuelText.text = "Fuel +5%";
                closePerfectID = LeanTween.delayedCall(0.8f, () =>
				{
					LeanTween.value(gameObject, (float val) =>
					{
						perfectText.GetComponent<CanvasGroup>().alpha = val;
					}, followPopup.alpha, 0, 0.2f).setEaseInQuad();
				}
				).id;
                break;
            case FollowMessage.outOfGas:
                LeanTween.value(gameObject, (float val) =>
                {
                    OutOfGas.alpha = val;
                }, followPopup.alpha, 1, 0.3f).setEaseOutQuad();
                break;
            case FollowMessage.flipCount:
                cashText.text = Math.GetNumberWithSuffix(Var.totalScore, 2);
                cashAnimator.SetTrigger("Flash");
                followTextParent.SetActive(true);
                LeanTween.value(gameObject, (float val) =>
                {
                    followTextCanvasGroup.alpha = val;
                }, followTextCanvasGroup.alpha, 1, 0.3f).setEaseOutQuad();
                // Shows coins per flip times the flip count in bold rich text. For example, 4
                // coins per flip and 3 flips shows "+12".
                followText.text = "+<b>" + Math.GetNumberWithSuffix((int)Var.GetFlipCoins(Var.flipPointLevel) * value, 1) + "</b>";
                LeanTween.delayedCall(0.4f, () =>
                {
                    LeanTween.value(gameObject, (float val) =>
                    {
                        followTextCanvasGroup.alpha = val;
                    }, followPopup.alpha, 0, 0.2f).setEaseInQuad();
                });
                break;
        }
    }
    public void ShowPerfectLanding()
    {

    }

    public void AddCoinsCheat()
    {
        // Grants three times the upgrade price at the highest of the four upgrade levels.
        Var.totalScore += Var.GetUpgradePrice(Mathf.Max(Var.flipPointLevel, Var.fuelTankLevel, Var.speedLevel, Var.offlinePointLevel) )* 3;
        Refresh();
    }

    public void Refresh()
    {
        // The cash label flashes only when the total has grown since the last Refresh. oldScore
        // starts at 0, so the first Refresh flashes whenever any cash is saved.
        if (oldScore < Var.totalScore)
        {
            cashAnimator.SetTrigger("Flash");
        }

        RefreshScore();

        foreach (UpgradeButton button in FindObjectsOfType<UpgradeButton>())
        {
            button.Refresh();
        }

        oldScore = Var.totalScore;

        RefreshLevel();
        RefreshFuelMeter();
    }

    public void RefreshScore()
    {
        cashText.text = Math.GetNumberWithSuffix(Var.totalScore, 2);
    }
    
    public void RefreshFuelMeter()
    {
        float max = The.playerControl.fuelMax;
        // The fraction of a full tank: 45 of 60 fills three quarters and reads "75%". At zero or
        // below, the fill is made transparent instead of taking the gradient colour.
        float percent = The.playerControl.fuelAmount / max;
        fuelFill.fillAmount = percent;
        fuelFill.color = fuelGradient.Evaluate(percent);
        fuelPercentageText.text = (percent * 100).ToString("F0") + "%";
        if(percent <= 0)
        {
            fuelFill.color = Color.clear;
        }
    }

    public void RefreshLevel()
    {
        // Shows the zero-based starting level as a one-based stage number.
        stageText.text = (Var.startingLevel + 1).ToString();
    }

    public void OpenShopButton()
    {
		Audio.PlayClip(The.sound.click);
    }

    public void CloseShopButton()
    {
		Audio.PlayClip(The.sound.click);
        MenuScreen.Open("MainScreen");
    }

    public void LevelUpEffects()
    {
        // Clones the level-up effect under the same parent as its template, then activates the
        // clone.
        GameEffect effect = Instantiate(levelUpEffect, levelUpEffect.transform.parent);
        effect.gameObject.SetActive(true);
    }

    public void TogglePerfectCheat(bool newValue)
    {
        Cheats.alwaysPerfect = newValue;
    }

    public void ToggleGodmodeCheat(bool newValue)
    {
        Cheats.godmode = newValue;
    }
}
