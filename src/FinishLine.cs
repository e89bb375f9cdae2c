using UnityEngine;

public class FinishLine : MonoBehaviour
{
    bool passed;

    void Update()
    {
        // Counts once, on the first frame the boat is past the line.
        if (!passed && The.playerControl.transform.position.z > transform.position.z)
        {
            passed = true;
            The.generateTrack.ChangeLevelColors();
            The.playerControl.LevelUpEffects();
        }
    }
}
