// Stand-in for Unity's VideoPlayer and VideoClip: playback time advances with the frames and ends after the clip's length; nothing is shown.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoClip : Object
    {
        public double length { get; }
        public string originalPath { get; }

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
            originalPath = name;
        }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [NonSerialized] bool playing;
        [NonSerialized] double playTime;

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;

        [field: NonSerialized] public event EventHandler loopPointReached;

        public bool isPlaying => playing;
        /// <summary>
        /// Length is 0 for a URL source in this stub, so URL playback stops and raises
        /// loopPointReached on its first Update, whereas Unity reports the URL's duration once the
        /// player is prepared.
        /// </summary>
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;

        public void Play()
        {
            bool hasSource = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
            if (!hasSource || !isActiveAndEnabled) return;
            if (!playing && playTime >= length) playTime = 0.0;
            playing = true;
        }
        public void Stop()
        {
            playing = false;
            playTime = 0.0;
        }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => Stop();

        void Update()
        {
            if (!playing) return;
            playTime += Time.unscaledDeltaTime * playbackSpeed;
            if (playTime < length) return;
            if (isLooping && length > 0.0) playTime %= length;
            else { playing = false; playTime = length; }
            loopPointReached?.Invoke(this);
        }
    }
}
