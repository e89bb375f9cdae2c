using UnityEngine;

/// <summary>
/// A coin that bursts out along its velocity, is pulled in to the target, and is removed when it
/// arrives after flightTime.
/// </summary>
public class CoinParticle : MonoBehaviour
{
    public Transform target;
    [HideInInspector] public Vector3 velocity;
    public float flightTime = 1;
    Vector3 start;
    float t;

    void Start()
    {
        start = transform.position;
    }

    void Update()
    {
        t += Time.deltaTime / flightTime;
        transform.position = Vector3.Lerp(start + velocity * t, target.position, t * t);
        if (t >= 1)
        {
            Destroy(gameObject);
        }
    }
}
