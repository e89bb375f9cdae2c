using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public Animator anim;
    bool following;

    void Awake()
    {
        The.gameCamera = this;
    }

    public void EngageFollow()
    {
        following = true;
    }

    void LateUpdate()
    {
        // Keeps its own height and side offset and moves along with the boat.
        if (following)
        {
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x, pos.y, The.playerControl.transform.position.z);
        }
    }
}
