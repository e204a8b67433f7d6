// Stand-in for UnityEngine.AudioClip, AudioSource and ParticleSystem (Unity engine), written for this project.
// No sound device: what is played is recorded in AudioSource.played for the host and tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }

        // Host side: a silent clip with a name and a length in seconds.
        public AudioClip(string name = "", float length = 0f)
        {
            this.name = name;
            this.length = length;
        }
    }

    public struct PlayedClip
    {
        public AudioSource source;
        public AudioClip clip;
        public bool oneShot;
        public float time;
        public override string ToString() => (oneShot ? "one-shot " : "play ") + (clip != null ? clip.name : "null") + " on " + source?.name;
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<PlayedClip> played = new List<PlayedClip>();

        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;
        [System.NonSerialized] bool playing;
        [System.NonSerialized] double started;

        // A clip that is not looping stops after its length (real time, by the pitch).
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Time.unscaledTimeAsDouble - started >= clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))))
                    playing = false;
                return playing;
            }
        }

        public void Play()
        {
            playing = true;
            started = Time.unscaledTimeAsDouble;
            played.Add(new PlayedClip { source = this, clip = clip, time = Time.time });
        }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) =>
            played.Add(new PlayedClip { source = this, clip = clip, oneShot = true, time = Time.time });

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }
    }

    public sealed class ParticleSystem : Component { }
}
