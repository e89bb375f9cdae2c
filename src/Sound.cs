/*
 * Holds the game's clips in one place. Other code reaches it through The.sound, which Awake sets.
 */
using UnityEngine;

/// <summary>
/// The clips the game plays.
/// </summary>
public class Sound : MonoBehaviour
{
    public AudioClip click, coinExplosion, takeOff, perfectSound, confettiBurst;
    [Header("Loops")]
    public AudioClip waterSound, midAir;
    [Header("Variations")]
    public AudioClip[] flips, drownSounds, touchWaterSounds;

    void Awake()
    {
        The.sound = this;
    }
}
