// Stand-in for Unity's Canvas and CanvasGroup: a root screen-space canvas spans the screen in pixels; groups hold their values.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        float scale = 1f;
        RenderMode mode;

        public RenderMode renderMode { get => mode; set { mode = value; Drive(); } }
        public float scaleFactor { get => scale; set { scale = value > 0f ? value : 1f; Drive(); } }
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public float referencePixelsPerUnit = 100f;

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas => GetComponentsInParent<Canvas>(true).LastOrDefault() ?? this;
        internal int order => overrideSorting || isRootCanvas ? sortingOrder : rootCanvas.sortingOrder;

        public static void ForceUpdateCanvases()
        {
            foreach (var c in FindObjectsOfType<Canvas>()) c.Drive();
        }

        void Awake() => RectTransform.Ensure(gameObject);
        void OnEnable() => Drive();
        void Update() => Drive();

        internal void Drive()
        {
            // This stub lays out a ScreenSpaceCamera canvas like an overlay, in screen pixels
            // around the screen centre. Unity instead places such a canvas at planeDistance in
            // front of its worldCamera when one is assigned.
            if (gameObject == null || mode == RenderMode.WorldSpace || !isRootCanvas) return;
            var rt = RectTransform.Ensure(gameObject);
            Vector2 size = new Vector2(Screen.width / scale, Screen.height / scale);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (rt.localPosition != center) rt.localPosition = center;
            if (rt.localRotation != Quaternion.identity) rt.localRotation = Quaternion.identity;
            if (rt.localScale != Vector3.one * scale) rt.localScale = Vector3.one * scale;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        // What Selectable and the raycaster ask: every enabled group up to one that ignores its parents.
        internal static bool Allows(GameObject go, bool forInteraction)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(forInteraction ? g.interactable : g.blocksRaycasts)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }
    }
}
