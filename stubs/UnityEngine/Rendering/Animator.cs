// Stand-in for Unity's Animator and animation assets: the Animator keeps its parameters; nothing is animated.
// The host registers the clips a state or trigger plays (AddClip); their events are sent by SendMessage at their times.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            Sort();
        }

        void Sort() => eventList.Sort((a, b) => a.time.CompareTo(b.time));

        internal AnimationEvent[] events => eventList.ToArray();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        // The controller's clips by state or parameter: an asset, shared by the Animator's clones.
        sealed class Controller { internal readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>(); }
        Controller controller = new Controller();
        AnimationClip playing;
        float clipTime;

        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public bool isInitialized => isActiveAndEnabled && awoken;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value) PlayClip(name);
        }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name)
        {
            bools[name] = true;
            PlayClip(name);
        }
        public void SetInteger(string name, int value) => ints[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => PlayClip(stateName);

        // For the host: the clip played by a state or a trigger or bool, as the controller holds it;
        // "" is the entry state, played when the Animator is enabled.
        public void AddClip(string stateOrParameter, AnimationClip clip) => controller.clips[stateOrParameter] = clip;

        void PlayClip(string name)
        {
            if (!controller.clips.TryGetValue(name, out var clip)) return;
            playing = clip;
            clipTime = 0f;
        }

        void OnEnable() => PlayClip("");

        void Update()
        {
            if (playing == null) return;
            float from = clipTime;
            clipTime += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            var clip = playing;
            foreach (var e in clip.events)
                if (e.time >= from && e.time < clipTime && playing == clip) gameObject.SendMessage(e.functionName);
            if (playing == clip && clip.events.Length > 0 && clipTime > clip.events[clip.events.Length - 1].time) playing = null;
        }
    }
}
