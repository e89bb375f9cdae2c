using UnityEngine;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Tells the player to hold for a flip.
    /// </summary>
    public GameObject holdHint;

    void Awake()
    {
        The.tutorial = this;
        holdHint.SetActive(false);
    }

    public void FirstJumpTutorial()
    {
        holdHint.SetActive(true);
    }

    public void CompleteTutorial()
    {
        holdHint.SetActive(false);
        Var.tutorialCompleted = true;
        Var.SaveData();
    }
}
