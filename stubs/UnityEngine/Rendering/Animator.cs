// Stand-in for Unity's Animator and animation assets: the Animator keeps its parameters; nothing is animated.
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
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public bool isInitialized => isActiveAndEnabled && awoken;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => bools[name] = true;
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

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
    }
}
