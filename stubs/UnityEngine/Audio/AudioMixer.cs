// Stand-in for Unity's AudioMixer, groups and snapshots: exposed parameters are held by name; no audio is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixer() : this("Mixer", null, null) { }
        public AudioMixer(string name, string[] groupNames = null, string[] snapshotNames = null)
        {
            this.name = name;
            groups.Add(new AudioMixerGroup(this, "Master"));
            foreach (var g in groupNames ?? new string[0]) groups.Add(new AudioMixerGroup(this, g));
            foreach (var s in snapshotNames ?? new[] { "Snapshot" }) snapshots.Add(new AudioMixerSnapshot(this, s));
            currentSnapshot = snapshots.Count > 0 ? snapshots[0] : null;
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
        public bool ClearFloat(string name) => parameters.Remove(name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();

        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots != null && snapshots.Length > 0) currentSnapshot = snapshots[0];
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }
}
