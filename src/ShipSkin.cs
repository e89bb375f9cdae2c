/*
 * Holds the challenge terms, price, animator, bow and stern markers, and height offset that
 * PlayerControl reads from a skin.
 */
using UnityEngine;

public class ShipSkin : MonoBehaviour
{
    [Header("Challenge")]
    public ChallengeType challengeType;
    public double challengeValue = 0;

    [Header("Graphics")]
    public Animator animator;
    public Transform front, back;
    public float yOffset = 0;
    public int price = 100;

    void Reset()
    {
        animator = GetComponent<Animator>();
    }
}
