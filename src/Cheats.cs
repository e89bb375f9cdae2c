/// <summary>
/// Switched from the cheat buttons. alwaysPerfect makes every landing perfect; godmode ignores
/// game over.
/// </summary>
public static class Cheats
{
    public static bool alwaysPerfect;
    public static bool godmode;
}
