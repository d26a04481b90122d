// Stand-in for the Unity engine: audio that plays nothing but keeps what was played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Host call: a clip of the given length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1;
        [field: SerializeField] public float pitch { get; set; } = 1;
        [field: SerializeField] public bool loop { get; set; }

        // Host/test view: every clip this source played (Play and PlayOneShot), in order.
        public List<AudioClip> Played { get; } = new List<AudioClip>();

        bool playing;
        float startTime;

        // Playing until the clip's length has passed (at this pitch), or until Stop when looping.
        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length / Math.Abs(pitch));

        public void Play()
        {
            Played.Add(clip);
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Played.Add(clip);
    }
}
