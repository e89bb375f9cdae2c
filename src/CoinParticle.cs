using UnityEngine;

/// <summary>
/// A coin that bursts out along its velocity, is pulled in to the target, and is removed when it
/// arrives a second later, as GuiControl's count-up starts.
/// </summary>
public class CoinParticle : MonoBehaviour
{
    public Transform target;
    [HideInInspector] public Vector3 velocity;
    Vector3 start;
    float t;

    void Start()
    {
        start = transform.position;
    }

    void Update()
    {
        t += Time.deltaTime;
        transform.position = Vector3.Lerp(start + velocity * t, target.position, t * t);
        if (t >= 1)
        {
            Destroy(gameObject);
        }
    }
}
