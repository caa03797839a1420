// Stand-in for Unity's RectTransform: anchors, pivot and size over the parent's rect; anchoredPosition drives localPosition.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        Vector2 anchored;
        Vector3 syncedLocal;
        Transform syncedParent;
        bool synced;

        public Vector2 anchorMin { get => anchorMinValue; set => Changing(() => anchorMinValue = value); }
        public Vector2 anchorMax { get => anchorMaxValue; set => Changing(() => anchorMaxValue = value); }
        public Vector2 pivot { get => pivotValue; set => Changing(() => pivotValue = value); }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => Changing(() => sizeDeltaValue = value); }

        public Vector2 anchoredPosition
        {
            get { Sync(); return anchored; }
            set { Sync(); anchored = value; Place(); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Sync(); return new Vector3(anchored.x, anchored.y, localPosition.z); }
            set
            {
                anchoredPosition = value;
                Vector3 lp = localPosition;
                localPosition = new Vector3(lp.x, lp.y, value.z);
                syncedLocal = localPosition;
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue);
            set { Vector2 d = value - offsetMin; Changing(() => { sizeDeltaValue -= d; anchored += Vector2.Scale(d, Vector2.one - pivotValue); }); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set { Vector2 d = value - offsetMax; Changing(() => { sizeDeltaValue += d; anchored += Vector2.Scale(d, pivotValue); }); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDeltaValue;
                if (parent is RectTransform p) size += Vector2.Scale(p.rect.size, anchorMaxValue - anchorMinValue);
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// A helper of this stub only; Unity's RectTransform has no Ensure.
        /// </summary>
        internal static RectTransform Ensure(GameObject go) => go.transform as RectTransform ?? go.AddComponent<RectTransform>();

        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            return r.min + Vector2.Scale(r.size, anchorMinValue + Vector2.Scale(anchorMaxValue - anchorMinValue, pivotValue));
        }

        // The Transform API may have moved it (position, SetParent) since the last look: follow what changed.
        internal void Sync()
        {
            Vector3 lp = localPosition;
            if (!synced || lp.x != syncedLocal.x || lp.y != syncedLocal.y)
            {
                anchored = (Vector2)lp - AnchorReference();
                syncedLocal = lp;
                syncedParent = parent;
                synced = true;
            }
            else if (!ReferenceEquals(parent, syncedParent)) Place();
        }

        void Place()
        {
            Vector3 lp = localPosition;
            Vector2 at = AnchorReference() + anchored;
            if (lp.x != at.x || lp.y != at.y) localPosition = new Vector3(at.x, at.y, lp.z);
            syncedLocal = localPosition;
            syncedParent = parent;
            synced = true;
        }

        // A change of this rect keeps the anchoredPosition of this and of every rect below it, as in Unity.
        void Changing(Action change)
        {
            var all = new List<RectTransform>();
            Collect(this, all);
            foreach (var r in all) r.Sync();
            // Nothing here sends OnRectTransformDimensionsChange to the components, unlike Unity,
            // which sends it when a rect's dimensions change.
            change();
            foreach (var r in all) r.Place();
        }

        static void Collect(RectTransform r, List<RectTransform> all)
        {
            all.Add(r);
            foreach (Transform c in r)
                if (c is RectTransform rc) Collect(rc, all);
        }
    }
}
