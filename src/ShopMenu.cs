using UnityEngine;

/// <summary>
/// The shop screen fades in and out over closeDuration; GuiControl fades the top panel against it.
/// </summary>
public class ShopMenu : MenuScreen
{
    public CanvasGroup canvasGroup;

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);
        Fade(1);
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
        Fade(0);
    }

    void Fade(float alpha)
    {
        LeanTween.value(gameObject, (float val) =>
        {
            canvasGroup.alpha = val;
        }, canvasGroup.alpha, alpha, closeDuration);
    }
}
