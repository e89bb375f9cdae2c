using UnityEngine;
using Heyzap;

public enum gameState { mainMenu, gameplay, gameOver };

public class GameManager : MonoBehaviour
{
    public ShipSkin[] shipSkins;
    public LayerMask waterLayer;
    [HideInInspector] public gameState gameState;

    void Awake()
    {
        The.gameManager = this;

        // A rewarded ad pays out by its tag once it completes; the game resets once an
        // interstitial is hidden.
        HZIncentivizedAd.SetDisplayListener((state, tag) =>
        {
            if (state != "incentivized_result_complete")
                return;
            if (tag == "double")
                The.guiControl.DoDoublePoints();
            else if (tag == "revive")
                The.guiControl.DoRevive();
        });
        HZInterstitialAd.SetDisplayListener((state, tag) =>
        {
            if (state == "hide")
                The.guiControl.ResetGame();
        });
    }

    void Start()
    {
        // Ads start on the first scene of the session only; StartGame clears the flag.
        if (Var.firstRunInSession)
            The.guiControl.StartAds();
    }
}
