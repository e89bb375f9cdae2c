// The start: does Unity's part and no more. It loads the Game scene, then turns the commands on
// standard input into frames and the player's touches and taps:
//   wait N        N frames of 1/60 s
//   hold, release a finger on the middle of the screen, and off it
//   tap NAME      a tap on the UI object of that name
//   show          prints the screen
using System;
using UnityEngine;

public static class Program
{
    static readonly Vector2 screenMiddle = new Vector2(540, 960);

    public static void Main()
    {
        Host.RegisterScene("Game", GameScene.Build);
        Host.LoadScene("Game");
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            if (words[0] == "") continue;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    for (int i = int.Parse(words[1]); i > 0; i--) Host.Frame();
                    break;
                case "hold":
                case "release":
                    Host.Pointer(words[0] == "hold", screenMiddle);
                    break;
                case "tap":
                    if (words.Length < 2 || !Host.Tap(words[1])) Console.WriteLine("nothing to tap by that name on the screen");
                    break;
                case "show":
                    Console.Write(GameScene.Screen());
                    break;
                default:
                    Console.WriteLine("commands: wait N, hold, release, tap NAME, show");
                    break;
            }
        }
    }
}
