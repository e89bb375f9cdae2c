using UnityEngine;

/// <summary>
/// Sits on the boat. Each time the hull meets the water it records whether the boat came down
/// upside down, and such a crash ends the run.
/// </summary>
[RequireComponent(typeof(PlayerControl))]
public class CrashDetector : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if ((The.gameManager.waterLayer & (1 << collision.collider.gameObject.layer)) == 0)
        {
            return;
        }

        PlayerControl player = GetComponent<PlayerControl>();
        player.crashLanded = transform.up.y < 0;
        if (player.crashLanded && The.gameManager.gameState == gameState.gameplay)
        {
            The.guiControl.GameOver();
        }
    }
}
