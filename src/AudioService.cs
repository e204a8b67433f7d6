/*
 * Plays clips as one-shots through the AudioSource fetched from this GameObject in Awake.
 */
using UnityEngine;

public class AudioService : BaseService
{
    private AudioSource _audioSource;
    
    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void PlayAudio(AudioClip clip)
    {
        _audioSource.PlayOneShot(clip);
    }
}
