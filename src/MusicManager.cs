using UnityEngine;

/// <summary>
/// Plays the music; there is no audio here, so it tells which clip plays and remembers it.
/// </summary>
public class MusicManager
{
    private static MusicManager instance = new MusicManager();
    public static MusicManager Instance
    {
        get
        {
            return instance;
        }
    }

    public AudioClip playing;

    public void Play(AudioClip _clip)
    {
        playing = _clip;
        Debug.Log("Music: " + _clip.name);
    }
}
