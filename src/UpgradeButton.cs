using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;

/// <summary>
/// Buys one level of an upgrade for coins. Boat upgrades sit on the boat panel, the others on the
/// coins panel.
/// </summary>
public class UpgradeButton : MonoBehaviour
{
    public enum Upgrade { flipCoins, fuelTank, speed, offlineCoins };

    public Upgrade upgrade;
    public bool isBoat;
    public Button button;
    public Text levelText, priceText;

    ref int Level()
    {
        switch (upgrade)
        {
            case Upgrade.fuelTank: return ref Var.fuelTankLevel;
            case Upgrade.speed: return ref Var.speedLevel;
            case Upgrade.offlineCoins: return ref Var.offlinePointLevel;
            default: return ref Var.flipPointLevel;
        }
    }

    public int GetLevel()
    {
        return Level();
    }

    /// <summary>
    /// Shows the level and price; the button works only when the player can pay.
    /// </summary>
    public void Refresh()
    {
        int price = Var.GetUpgradePrice(GetLevel());
        levelText.text = "LVL " + (GetLevel() + 1);
        priceText.text = Math.GetNumberWithSuffix(price, 1);
        button.interactable = Var.totalScore >= price;
    }

    public void Buy()
    {
        int price = Var.GetUpgradePrice(GetLevel());
        if (Var.totalScore < price)
        {
            return;
        }
        Var.totalScore -= price;
        AddFreeUpgrade();
    }

    public void AddFreeUpgrade()
    {
        Level()++;
        Var.SaveData();
        The.guiControl.LevelUpEffects();
        The.guiControl.Refresh();
    }
}
