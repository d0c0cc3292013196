using UnityEngine;

/// <summary>
/// Plays interface sounds; there is no audio here, so it only remembers the last one.
/// </summary>
public class SoundManager
{
    private static SoundManager instance = new SoundManager();
    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    public AudioClip lastSound;

    public void Play2DSound(AudioClip _clip)
    {
        lastSound = _clip;
    }
}
