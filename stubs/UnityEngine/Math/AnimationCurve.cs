// Stand-in for Unity's AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                var sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                for (int i = 1; i < sorted.Length; i++)
                    for (int j = i; j > 0 && sorted[j - 1].time > sorted[j].time; j--)
                        (sorted[j - 1], sorted[j]) = (sorted[j], sorted[j - 1]);
                m_Keys = sorted;
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            // Times before the first key and after the last one hold the end values, as Unity's
            // default clamp wrap modes do. This stub has no preWrapMode or postWrapMode to change
            // that.
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && m_Keys[i + 1].time <= time) i++;
            Keyframe l = m_Keys[i], r = m_Keys[i + 1];
            float dx = r.time - l.time;
            float m0 = l.outTangent * dx, m1 = r.inTangent * dx;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return l.value;
            float t = (time - l.time) / dx, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * l.value + (t3 - 2f * t2 + t) * m0 + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * r.value;
        }
    }
}
