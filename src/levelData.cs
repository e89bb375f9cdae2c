using UnityEngine;

/// <summary>
/// One stage of the track: how long it runs, its colours and the pieces laid for it.
/// </summary>
public class levelData : ScriptableObject
{
    /// <summary>
    /// Environment pieces laid before the transition; tileLength is the length of one.
    /// </summary>
    public int length = 10;
    public float tileLength = 50;

    [Header("Colors")]
    public Color GradientBotColor;
    public Color GradientTopColor;
    public Color waterColor, foamColor, shoreFoamColor;

    [Header("Pieces")]
    public WaterDock dock;
    public TrackScript transition;
    public TrackScript environment;
    public Cloud[] clouds;
}
