/*
 * Plays one clip from a serialized list, chosen by index, through the AudioService looked up once
 * in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFXPlayer : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> clips;

    private AudioService audioService;

    void Start()
    {
        if (ServiceLocator.Instance != null)
        {
            audioService = ServiceLocator.Instance.AccessService<AudioService>();
        }
    }

    /// <summary>
    /// index is a position in clips, from 0 to Count − 1.
    /// </summary>
    public void PlayClip(int index)
    {
        audioService.PlayAudio(clips[index]);
    }
}
