/*
 * Configures the attached Rigidbody on wake and turns each collision into feedback. The first
 * CollisionFeedback set, in array order, whose impact range accepts the relative speed plays a
 * random clip, spawns a random effect and triggers a vibration, so earlier broad ranges shadow
 * later ones.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ExtendedRigidbody : MonoBehaviour {
    /// <summary>
    /// One response to impacts, chosen by relative collision speed; an empty sounds or
    /// effectPrefabs array skips that part.
    /// </summary>
    [System.Serializable]
    public class CollisionFeedback
    {
        public string Name;

        [Header("Impact range")]
        public float minImpact;
        public float maxImpact = 5f;

        [Header("Audio")]
        public AudioClip[] sounds;
        public float volume = 1f;
        [Range(0, 3)] public float randomPitch;

        [Header("Effects")]
        public GameEffect[] effectPrefabs;
        public bool alignEffectToSurface;

        [Header("Vibration")]
        public ImpactVibration vibrationType;
    }

    public enum ImpactVibration { None, Small, Medium, Large }


    public float maxAngularVelocity = 60;
    public bool sleeping;
    public CollisionFeedback[] collisionSets;


    internal Rigidbody body;
    internal Collider coll;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        coll = GetComponent<Collider>();

        if (body)
        {
            body.maxAngularVelocity = maxAngularVelocity;
            if (sleeping)
                body.Sleep();
        }
    }

    /// <summary>
    /// Relative velocity is the same at every contact, so a contact only supplies the point and
    /// normal; oneWasDone ends the outer loop once a set has fired.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        bool oneWasDone = false;
        foreach (ContactPoint contact in collision.contacts)
        {
            if (oneWasDone)
                break;

            foreach (CollisionFeedback c in collisionSets)
            {
                float force = collision.relativeVelocity.magnitude;
                if (ImpactForceWithinRange(c, force))
                {
                    if (c.sounds.Length > 0)
                    {
                        GameSound s = Audio.PlayClipAt(c.sounds[Random.Range(0, c.sounds.Length)], contact.point, 1f);
                        if (s)
                        {
                            // Volume grows with impact speed, e.g. speed 4 and volume 0.5 give 2.
                            s.volume = force * c.volume;
                            // Maps Random.value from [0,1] to [-1,1] and scales by randomPitch,
                            // e.g. randomPitch 0.3 gives a pitch from 0.7 to 1.3.
                            s.source.pitch = 1 + (-1 + Random.value * 2) * c.randomPitch;
                            s.source.minDistance = 4;
                        }
                    }

                    if (c.effectPrefabs.Length > 0)
                    {
                        GameEffect g = GameEffect.Instantiate(c.effectPrefabs[Random.Range(0, c.effectPrefabs.Length)], contact.point, Quaternion.identity);

                        if (c.alignEffectToSurface)
                        {
                            // Subtracts the forward's component along the normal, leaving its
                            // projection on the surface; with identity rotation on a floor whose
                            // normal is up, this is (0,0,1).
                            Vector3 project = g.transform.forward - Vector3.Dot(g.transform.forward, contact.normal) * contact.normal;
                            // A forward nearly parallel to the normal leaves too short a
                            // projection for a stable direction, so the spawn rotation is kept.
                            if (project.magnitude > 0.02f)
                                g.transform.rotation = Quaternion.LookRotation(project, contact.normal);
                        }
                    }

                    // Small, Medium and Large map to the Light, Medium and Heavy impact levels.
                    if (c.vibrationType != ImpactVibration.None)
                    {
                        switch (c.vibrationType)
                        {
                            case ImpactVibration.None:
                                break;

                            case ImpactVibration.Small:
                                Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
                                break;

                            case ImpactVibration.Medium:
                                Vibration.Impact(IosTapticFeedback.ImpactFeedback.Medium);
                                break;

                            case ImpactVibration.Large:
                                Vibration.Impact(IosTapticFeedback.ImpactFeedback.Heavy);
                                break;

                            default:
                                break;
                        }
                    }

                    oneWasDone = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Both bounds at zero or below accept every force; otherwise both ends are exclusive, so with
    /// 0 and 5 the speeds 0 and 5 fail and 4.9 passes.
    /// </summary>
    bool ImpactForceWithinRange(CollisionFeedback feedback, float force)
    {
        if (feedback.minImpact <= 0 && feedback.maxImpact <= 0)
            return true;

        else if (force > feedback.minImpact && force < feedback.maxImpact)
            return true;

        return false;
    }
}
