using UnityEngine;

/// <summary>
/// One-shot sounds. Each plays on an object of its own that removes itself when the clip ends.
/// </summary>
public static class Audio
{
    public static bool enabled = true;

    public static void PlayClip(AudioClip clip, float volume = 1)
    {
        PlayClipAt(clip, Vector3.zero, volume);
    }

    /// <summary>
    /// Returns null while audio is switched off.
    /// </summary>
    public static GameSound PlayClipAt(AudioClip clip, Vector3 position, float volume, float spatialBlend = 0, bool useUnscaledTime = false)
    {
        if (!enabled)
        {
            return null;
        }

        GameSound sound = new GameObject("Sound " + clip.name).AddComponent<GameSound>();
        sound.transform.position = position;
        sound.source.clip = clip;
        sound.source.spatialBlend = spatialBlend;
        sound.volume = volume;
        sound.source.Play();

        DestroyAfterTime destroy = sound.gameObject.AddComponent<DestroyAfterTime>();
        destroy.time = clip.length;
        destroy.useUnscaledTime = useUnscaledTime;
        return sound;
    }
}
