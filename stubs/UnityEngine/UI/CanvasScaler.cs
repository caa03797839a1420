// Stand-in for Unity's CanvasScaler and GraphicRaycaster: the scale the canvas gets, and the UI hits under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        public float referencePixelsPerUnit = 100f;

        protected override void OnEnable() => Handle();
        void Update() => Handle();

        void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float s = scaleFactor;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
                s = screenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(w, h)
                  : screenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(w, h)
                  : Mathf.Pow(2f, Mathf.Lerp(System.MathF.Log2(w), System.MathF.Log2(h), matchWidthOrHeight));
            }
            if (canvas.scaleFactor != s) canvas.scaleFactor = s;
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas => GetComponent<Canvas>();
        /// <summary>
        /// For a WorldSpace canvas without a worldCamera, this stub gives null. Unity falls back to
        /// Camera.main in that case, as Raycast below does.
        /// </summary>
        public override Camera eventCamera => canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled) return;
            Camera cam = null;
            // This stub gives a ScreenSpaceCamera canvas no camera, so its hits are tested like an
            // overlay's, in raw screen pixels. Unity casts through the canvas's worldCamera for
            // that mode.
            if (c.renderMode == RenderMode.WorldSpace)
            {
                cam = c.worldCamera != null ? c.worldCamera : Camera.main;
                if (cam == null) return;
            }
            var graphics = new List<Graphic>();
            Collect(c.transform, graphics, true);
            for (int depth = 0; depth < graphics.Count; depth++)
            {
                Graphic g = graphics[depth];
                if (!g.raycastTarget || !g.isActiveAndEnabled || !CanvasGroup.Allows(g.gameObject, false)) continue;
                if (!Hit(g.rectTransform, eventData.position, cam, out float distance)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, depth = depth,
                    sortingOrder = c.order, screenPosition = eventData.position, index = resultAppendList.Count
                });
            }
        }

        // Graphics in drawing order; a nested canvas draws its own.
        static void Collect(Transform t, List<Graphic> graphics, bool root)
        {
            if (!root && t.GetComponent<Canvas>() != null) return;
            graphics.AddRange(t.GetComponents<Graphic>());
            foreach (Transform child in t)
                if (child.gameObject.activeInHierarchy) Collect(child, graphics, false);
        }

        static bool Hit(RectTransform rt, Vector2 screen, Camera cam, out float distance)
        {
            distance = 0f;
            rt.Sync();
            Vector3 normal = rt.rotation * Vector3.forward;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screen.x, screen.y, rt.position.z - 1f); dir = Vector3.forward; }
            else { Ray ray = cam.ScreenPointToRay(screen); origin = ray.origin; dir = ray.direction; }
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rt.position - origin, normal) / denom;
            if (t < 0f) return false;
            if (cam != null) distance = t;
            Vector3 local = rt.InverseTransformPoint(origin + dir * t);
            return rt.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
