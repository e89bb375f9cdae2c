using UnityEngine;

/// <summary>
/// A particle effect prefab; the particle systems are the ones it starts and stops.
/// </summary>
public class GameEffect : MonoBehaviour
{
    public ParticleSystem[] particleSystems = new ParticleSystem[0];
}
