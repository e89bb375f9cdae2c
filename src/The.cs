/// <summary>
/// Shortcuts to the scene's single components. Each one registers itself here in its Awake.
/// </summary>
public static class The
{
    public static GenerateTrack generateTrack;
    public static GuiControl guiControl;
    public static PlayerControl playerControl;
    public static GameCamera gameCamera;
    public static GameManager gameManager;
    public static Sound sound;
    public static Tutorial tutorial;
    public static Challanges challanges;
}
