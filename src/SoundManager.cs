using UnityEngine;

/// <summary>
/// Plays the game's sounds (Resources/Sounds) on the audio source of the object that makes them.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Unless forced, a source that is already playing keeps its sound.
    /// </summary>
    public void Play(string sound, GameObject source, bool loop, bool force)
    {
        AudioSource audioSource = Utils.GetOrAddComponent<AudioSource>(source);
        if (!force && audioSource.isPlaying)
        {
            return;
        }
        audioSource.clip = Resources.Load<AudioClip>("Sounds/" + sound);
        audioSource.loop = loop;
        audioSource.Play();
    }

    public void Stop(GameObject source)
    {
        AudioSource audioSource = source.GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
