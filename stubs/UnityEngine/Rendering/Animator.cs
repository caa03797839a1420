// Stand-in for Unity's Animator and animation assets: the Animator keeps its parameters and the state last played; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; } = "";
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set { eventList.Clear(); if (value != null) { eventList.AddRange(value); Sort(); } }
        }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            Sort();
        }

        void Sort() => eventList.Sort((a, b) => a.time.CompareTo(b.time));
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float elapsed;

        public bool IsName(string name) => stateName == name || (stateName != null && stateName.EndsWith("." + name));
        public float normalizedTime => elapsed / length;
        public float length => 1f;
        public float speed => 1f;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] string state;
        [NonSerialized] float stateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public bool isInitialized => isActiveAndEnabled && awoken;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName;
            stateTime = normalizedTime;
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer, normalizedTimeOffset);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state, elapsed = stateTime };

        void Update()
        {
            if (state != null) stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
        }
    }
}
