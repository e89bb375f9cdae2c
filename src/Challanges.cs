/*
 * Keeps a list of ship skin names whose challenge is met and stores it in a file under the
 * persistent data path. Awake registers the component in The and reloads the list if the file
 * exists. CheckGameOverChallanges compares each pending skin's Var record with its challengeValue,
 * adds the new names and rewrites the file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Marks the ship skins whose challenge is met. The names are kept in challenges.bin.
/// </summary>
public class Challanges : MonoBehaviour
{
    public List<string> completed = new List<string>();

    string FilePath
    {
        get { return Application.persistentDataPath + "/challenges.bin"; }
    }

    void Awake()
    {
        The.challanges = this;
        if (File.Exists(FilePath))
        {
            // Without the file, the empty list from the field initializer stays in place.
            completed = Helpers.BinaryFormatterExtensions.DeserializeFromString<List<string>>(File.ReadAllText(FilePath));
        }
    }

    public void CheckGameOverChallanges()
    {
        foreach (ShipSkin skin in The.gameManager.shipSkins)
        {
            // Skins with no challenge, and names already in the list, are skipped, so a name is
            // never added twice.
            if (skin.challengeType == ChallengeType.none || completed.Contains(skin.name))
            {
                continue;
            }
            // The int record is compared with the double threshold: Speedboat's value of 1 is met
            // once Var.bestFlipsInJump reaches 1.
            if (GetRecord(skin.challengeType) >= skin.challengeValue)
            {
                completed.Add(skin.name);
                Debug.Log("Challenge completed: " + skin.name);
            }
        }
        // The file is rewritten on every call, even when nothing new was completed.
        File.WriteAllText(FilePath, Helpers.BinaryFormatterExtensions.SerializeToString(completed));
    }

    static int GetRecord(ChallengeType type)
    {
        switch (type)
        {
            case ChallengeType.bestDistance: return Var.bestDistance;
            case ChallengeType.bestFlipsInJump: return Var.bestFlipsInJump;
            case ChallengeType.bestFlipsInRun: return Var.bestFlipsInRun;
            case ChallengeType.perfectLandingStreak: return Var.perfectLandingStreak;
            case ChallengeType.bestEndOfRunScore: return Var.bestEndOfRunScore;
            case ChallengeType.totalFlips: return Var.totalFlips;
            case ChallengeType.totalDistance: return Var.totalDistance;
            default: return 0;
        }
    }
}
