// Stand-in for Unity's VideoPlayer and VideoClip: playback time advances with the frames and ends after the clip's length; nothing is shown.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public sealed class VideoClip : Object
    {
        public double length { get; }
        public double frameRate { get; }
        public ulong frameCount => (ulong)Math.Round(length * frameRate);
        public string originalPath { get; }

        public VideoClip(string name, double length, double frameRate = 30.0)
        {
            this.name = name;
            this.length = length;
            this.frameRate = frameRate;
            originalPath = name;
        }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [NonSerialized] bool playing, paused;
        [NonSerialized] double playTime;

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;

        [field: NonSerialized] public event EventHandler loopPointReached;

        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;
        public double frameRate => source == VideoSource.VideoClip && clip != null ? clip.frameRate : 0.0;
        public ulong frameCount => (ulong)Math.Round(length * frameRate);
        public double time { get => playTime; set => playTime = Math.Max(0.0, Math.Min(value, length)); }
        public long frame { get => (long)(playTime * frameRate); set => time = frameRate > 0 ? value / frameRate : 0.0; }

        public void Play()
        {
            bool hasSource = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
            if (!hasSource || !isActiveAndEnabled) return;
            if (!playing && playTime >= length) playTime = 0.0;
            playing = true;
            paused = false;
        }
        public void Pause() { if (playing) paused = true; }
        public void Stop()
        {
            playing = paused = false;
            playTime = 0.0;
        }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => Stop();

        void Update()
        {
            if (!playing || paused) return;
            playTime += Time.unscaledDeltaTime * playbackSpeed;
            if (playTime < length) return;
            if (isLooping && length > 0.0) playTime %= length;
            else { playing = false; playTime = length; }
            loopPointReached?.Invoke(this);
        }
    }
}
