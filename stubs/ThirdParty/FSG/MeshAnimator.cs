// Stand-in for FSG MeshAnimator: plays its named animations for their length at `speed` (no mesh is drawn) and raises OnAnimationFinished at each end.
using System;
using UnityEngine;

namespace FSG.MeshAnimator
{
    [Serializable]
    public class MeshAnimation
    {
        public string animationName;
        public float length = 1f;
        public int frameRate = 30;
        public bool loop = true;
    }

    public class MeshAnimator : MonoBehaviour
    {
        public MeshAnimation[] animations = new MeshAnimation[0];
        public string defaultAnimation;
        public float speed = 1f;
        public event Action<string> OnAnimationFinished;
        int index = -1;
        float time;
        bool playing;

        public MeshAnimation currentAnimation => index >= 0 && index < animations.Length ? animations[index] : null;
        public int currentFrame
        {
            get => (int)(time * (currentAnimation?.frameRate ?? 30));
            set => time = value / (float)(currentAnimation?.frameRate ?? 30);
        }

        public void Play() => Play(string.IsNullOrEmpty(defaultAnimation) ? 0 : Array.FindIndex(animations, a => a.animationName == defaultAnimation));
        public void Play(string animationName) => Play(Array.FindIndex(animations, a => a.animationName == animationName));
        public void Play(int animationIndex)
        {
            if (animationIndex < 0 || animationIndex >= animations.Length) return;
            index = animationIndex;
            time = 0f;
            playing = true;
        }
        /// <summary>
        /// The fade time is ignored: this stub switches to the new animation at once, where FSG
        /// MeshAnimator blends into it over that time.
        /// </summary>
        public void Crossfade(int animationIndex, float speed = 0.1f) => Play(animationIndex);

        void Update()
        {
            var anim = currentAnimation;
            if (!playing || anim == null) return;
            time += Time.deltaTime * speed;
            if (time < anim.length) return;
            if (anim.loop && anim.length > 0f) time %= anim.length;
            else { time = anim.length; playing = false; }
            OnAnimationFinished?.Invoke(anim.animationName);
        }
    }
}
