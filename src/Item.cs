/*
 * Destroys the item once the player comes within radius; Collect is virtual so subclasses can add
 * effects.
 */
using UnityEngine;

public class Item : MonoBehaviour
{

    public float radius = 1;

	void FixedUpdate ()
    {
        if(Vector3.Distance(transform.position, The.playerControl.transform.position) < radius)
        {
            Collect();
        }
	}

    public virtual void Collect()
    {
        Destroy(gameObject);
    }
}
