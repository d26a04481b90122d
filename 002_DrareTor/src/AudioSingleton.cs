using UnityEngine;

/// <summary>
/// The scene's audio: musicChannel plays the music, sound effects play once on sfxChannel. The
/// position is not used: the effects are heard at full level, as in a 2D game.
/// </summary>
public class AudioSingleton : MonoBehaviour
{
    public static AudioSingleton instance;

    public AudioSource musicChannel;
    public AudioSource sfxChannel;

    void Awake()
    {
        instance = this;
        if (sfxChannel == null)
        {
            sfxChannel = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// A null clip plays nothing.
    /// </summary>
    public void PlaySFX(AudioClip clip, Vector3 position, float volume = 1)
    {
        if (clip == null)
        {
            return;
        }
        sfxChannel.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Plays one of the clips, picked at random; a null or empty array plays nothing.
    /// </summary>
    public void PlaySFX(AudioClip[] clips, Vector3 position, float volume = 1)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        PlaySFX(clips[Random.Range(0, clips.Length)], position, volume);
    }
}
