/*
 * Instantiates a prefab in Awake or Start, or when a caller invokes Spawn, choosing position,
 * rotation and scale independently from the spawner, the prefab itself or a reset value. The copy
 * can be parented under spawnTransform or, if that is empty, under this object, and a green cube
 * gizmo marks the spawner in the editor.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {
    public enum SpawnType { OnAwake, OnStart, Manually };
    /// <summary>
    /// Spawner takes the value from spawnTransform or this object, Original keeps the prefab's own
    /// value and Reset uses zero position, identity rotation or unit scale.
    /// </summary>
    public enum TransformType { Spawner, Original, Reset };

    public SpawnType spawn;
    public Transform prefab;

    public Transform[] prefabList;

    [Header("Spawn transformation")]
    public Transform spawnTransform; // If empty, the spawn is this game object's transform
    public bool setSparent;
    public TransformType position;
    public TransformType rotation;
    public TransformType scale;

    void Awake()
    {
        if (spawn == SpawnType.OnAwake)
            Spawn();
    }

	void Start ()
    {
        if (spawn == SpawnType.OnStart)
        {
            Spawn();
        }
    }

    /// <summary>
    /// With no single prefab assigned, nothing spawns and null is returned.
    /// </summary>
    public Transform Spawn()
    {
        if (!prefab)
            return null;

        return SpawnTransform(prefab);
    }

    /// <summary>
    /// An empty list or an index outside 0 to Length-1 returns null instead of throwing.
    /// </summary>
    public Transform Spawn(int id)
    {
        if (prefabList == null || prefabList.Length == 0 || id < 0 || id >= prefabList.Length)
            return null;

        return SpawnTransform(prefabList[id]);
    }

    Transform SpawnTransform(Transform trans)
    {
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        // Position
        switch (position)
        {
            case TransformType.Spawner:
                if (spawnTransform)
                    pos = spawnTransform.position;
                else
                    pos = transform.position;
                break;

            case TransformType.Original:
                pos = trans.position;
                break;

            case TransformType.Reset:
                pos = Vector3.zero;
                break;
        }

        // Rotation
        switch (rotation)
        {
            case TransformType.Spawner:
                if (spawnTransform)
                    rot = spawnTransform.rotation;
                else
                    rot = transform.rotation;
                break;

            case TransformType.Original:
                rot = trans.rotation;
                break;

            case TransformType.Reset:
                rot = Quaternion.identity;
                break;
        }

        // Scale
        switch (this.scale)
        {

            // Spawner scale reads the world lossyScale, but Original reads localScale. Both are
            // written back as localScale; under the spawner as parent, unit scale already matches it.
            case TransformType.Spawner:
                if (setSparent)
                    scale = Vector3.one;
                else if (spawnTransform)
                    scale = spawnTransform.lossyScale;
                else
                    scale = transform.lossyScale;
                break;

            case TransformType.Original:
                scale = trans.localScale;
                break;

            case TransformType.Reset:
                scale = Vector3.one;
                break;
        }

        // Position and rotation are applied in world space at creation; SetParent keeps that world
        // placement, so only scale is set after parenting, when localScale becomes relative to the
        // new parent.
        Transform spawnedTrans = Transform.Instantiate<Transform>(trans, pos, rot);
        if (setSparent)
        {
            if (spawnTransform)
                spawnedTrans.SetParent(spawnTransform);
            else
                spawnedTrans.SetParent(transform);
        }
        spawnedTrans.localScale = scale;
        return spawnedTrans;
    }

    /// <summary>
    /// Draws a unit cube in the spawner's local space, following its position, rotation and world
    /// scale.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.color = new Color(0, 0.75f, 0, 0.7f);
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
    }
}
