using UnityEngine;

/// <summary>
/// Scenery: a cloud that GenerateTrack lays ahead of the camera.
/// </summary>
public class Cloud : MonoBehaviour
{
}
