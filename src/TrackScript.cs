using UnityEngine;

/// <summary>
/// A piece of track or scenery. The next piece starts at endPoint.
/// </summary>
public class TrackScript : MonoBehaviour
{
    public Transform endPoint;
    /// <summary>
    /// How many plain pieces must follow this one.
    /// </summary>
    public int buffersNeeded;
    public Transform[] rampPoints = new Transform[0];
    JumpRamp[] ramps;

    void Start()
    {
        ramps = new JumpRamp[rampPoints.Length];
        for (int i = 0; i < rampPoints.Length; i++)
        {
            ramps[i] = Instantiate(The.generateTrack.jumpRampPrefab, rampPoints[i].position, rampPoints[i].rotation, transform);
        }
    }

    void Update()
    {
        // Ramps start below the horizon and rise into place as the boat gets near.
        for (int i = 0; i < ramps.Length; i++)
        {
            ramps[i].transform.position = rampPoints[i].position + The.generateTrack.GetHorizonAppearPosition(rampPoints[i].position);
        }
    }

    public void GenerateFinishLine()
    {
        Instantiate(The.generateTrack.finishLinePrefab, transform.position, Quaternion.identity, transform);
    }
}
