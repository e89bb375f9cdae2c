/*
 * Adds each frame's delta, scaled or unscaled per useUnscaledTime, and destroys the game object
 * once the total exceeds time seconds.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

    public float time = 1.0f;
    public bool useUnscaledTime;
    private float t = 0;

    void Update()
    {
        float dt = Time.deltaTime;
        if (useUnscaledTime)
            dt = Time.unscaledDeltaTime;

        t += dt;
        if (t > time)
            Destroy(this.gameObject);
    }
}
