/*
 * Caches the AudioSource that RequireComponent guarantees so that volume reads and writes go
 * straight to it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GameSound : MonoBehaviour
{
    [HideInInspector] public AudioSource source;

    public float volume
    {
        get { return source.volume; }
        set { source.volume = value; }
    }

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }
}
