/*
 * Redirects the player's current speed along the ramp's direction transform once, scaling only the
 * vertical part by pushMultiplier and zeroing sideways motion.
 */
using UnityEngine;

public class JumpRamp : MonoBehaviour
{
    public Transform direction;
    bool used = false;
    public float pushMultiplier = 1.5f;

    public void Use()
    {
        if(used)
        {
            return;
        }

        used = true;

        float startVelocity = The.playerControl.rb.velocity.magnitude;
        Vector3 vel = direction.rotation * new Vector3(0, 0, startVelocity);
        The.playerControl.rb.velocity = new Vector3(0, vel.y * pushMultiplier, vel.z);
        
    }
}
