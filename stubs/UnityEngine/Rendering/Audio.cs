// Stand-in for Unity's AudioSource, AudioClip and AudioListener: they hold what is set and track play time; no sound is played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        internal static void Reset() { volume = 1f; pause = false; }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float playTime, delay;
        [NonSerialized] List<(AudioClip clip, float left)> oneShots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => (playing && delay <= 0f) || OneShots().Count > 0;
        public AudioClip lastOneShot { get; private set; }

        public void Play() => PlayDelayed(0f);
        /// <summary>
        /// The delay here is counted in samples at the clip's own frequency; Unity counts this
        /// delay at 44100 Hz whatever the clip's rate.
        /// </summary>
        public void Play(ulong delaySamples) => PlayDelayed(clip != null && clip.frequency > 0 ? (float)delaySamples / clip.frequency : 0f);
        public void PlayDelayed(float delay)
        {
            if (clip == null || !isActiveAndEnabled) { playing = false; return; }
            playing = true;
            playTime = 0f;
            this.delay = Mathf.Max(0f, delay);
        }
        public void Stop()
        {
            playing = false;
            playTime = delay = 0f;
            OneShots().Clear();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// The volumeScale argument is ignored in this stub. In Unity it scales the loudness of
        /// this one shot.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            lastOneShot = clip;
            OneShots().Add((clip, clip.length));
        }

        List<(AudioClip clip, float left)> OneShots() => oneShots ??= new List<(AudioClip, float)>();

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable() => Stop();

        void Update()
        {
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            var shots = OneShots();
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                float left = shots[i].left - dt;
                if (left <= 0f) shots.RemoveAt(i); else shots[i] = (shots[i].clip, left);
            }
            if (!playing) return;
            if (delay > 0f) { delay -= Time.unscaledDeltaTime; return; }
            playTime += dt;
            float length = clip != null ? clip.length : 0f;
            if (playTime < length) return;
            if (loop && length > 0f) playTime %= length;
            else { playing = false; playTime = 0f; }
        }
    }
}
