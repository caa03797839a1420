// Stand-in for Unity's Camera: holds its settings, does real projection maths (no rendering),
// finds Camera.main by tag, and sends OnMouseXxx to the collider under the mouse each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        static GameObject mouseOver, mousePressed;

        public Camera() => cameras.Add(this);

        float? aspectValue;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// There is no viewport rect here, so the size is always the whole screen or target
        /// texture; Unity also scales pixelWidth and pixelHeight by the camera's rect.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect { get => aspectValue ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => aspectValue = value; }

        public static Camera main => cameras.FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));

        // Viewport (0..1, origin bottom-left) and depth along the camera's forward <-> world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * position.x - 1f) * h * aspect, (2f * position.y - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (h == 0f) h = 1e-7f;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterHooks()
        {
            Host.beforeUpdateHook += SendMouseEvents;
            Host.resetHook += () => { cameras.Clear(); mouseOver = mousePressed = null; };
        }

        static GameObject UnderMouse()
        {
            // Only Camera.main is tried, and only with a 3D raycast. Unity's mouse events try
            // every camera in turn by depth, and test 2D colliders too.
            Camera cam = main;
            if (cam == null || cam.targetTexture != null) return null;
            Vector3 m = Input.mousePosition;
            if (m.x < 0f || m.y < 0f || m.x > cam.pixelWidth || m.y > cam.pixelHeight) return null;
            int mask = cam.cullingMask & cam.eventMask & Physics.DefaultRaycastLayers;
            return Physics.Raycast(cam.ScreenPointToRay(m), out var hit, cam.farClipPlane - cam.nearClipPlane, mask) ? hit.collider.gameObject : null;
        }

        // Same order as Unity's SendMouseEvents: button messages first, then enter/over/exit.
        static void SendMouseEvents()
        {
            GameObject hit = UnderMouse();
            if (Input.GetMouseButtonDown(0))
            {
                if (hit != null) { mousePressed = hit; Send(hit, "OnMouseDown"); }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (mousePressed != null)
                {
                    if (hit == mousePressed) Send(mousePressed, "OnMouseUpAsButton");
                    Send(mousePressed, "OnMouseUp");
                }
                mousePressed = null;
            }
            else if (Input.GetMouseButton(0) && mousePressed != null) Send(mousePressed, "OnMouseDrag");

            if (hit == mouseOver) { if (hit != null) Send(hit, "OnMouseOver"); }
            else
            {
                if (mouseOver != null) Send(mouseOver, "OnMouseExit");
                if (hit != null) { Send(hit, "OnMouseEnter"); Send(hit, "OnMouseOver"); }
            }
            mouseOver = hit;
        }

        static void Send(GameObject go, string message)
        {
            if (go != null) go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
