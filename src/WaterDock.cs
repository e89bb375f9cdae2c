using UnityEngine;

/// <summary>
/// Scenery: the dock a level starts beside.
/// </summary>
public class WaterDock : MonoBehaviour
{
}
