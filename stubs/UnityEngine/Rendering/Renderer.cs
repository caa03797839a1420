// Stand-in for Unity's renderers and MeshFilter: they hold materials, meshes and flags; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Renderer : Component
    {
        bool enabledValue = true;
        Material[] shared = new Material[0];
        [NonSerialized] bool[] instanced = new bool[0];

        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        /// <summary>
        /// This stub tests only the transform's position against Camera.main's viewport. Unity's
        /// isVisible instead tests the renderer's bounds against every camera that renders it.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!enabledValue || gameObject == null || !gameObject.activeInHierarchy) return false;
                Camera cam = Camera.main;
                if (cam == null) return false;
                Vector3 p = cam.WorldToViewportPoint(transform.position);
                return p.z > 0f && p.x >= 0f && p.y >= 0f && p.x <= 1f && p.y <= 1f;
            }
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0) SetShared(new[] { value });
                else { shared[0] = value; Instanced()[0] = false; }
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => SetShared(value == null ? new Material[0] : (Material[])value.Clone());
        }

        public Material material
        {
            get => shared.Length > 0 ? InstanceAt(0) : null;
            set
            {
                sharedMaterial = value;
                Instanced()[0] = true;
            }
        }

        void SetShared(Material[] mats)
        {
            shared = mats;
            instanced = new bool[mats.Length];
        }

        bool[] Instanced()
        {
            if (instanced == null || instanced.Length != shared.Length) instanced = new bool[shared.Length];
            return instanced;
        }

        Material InstanceAt(int i)
        {
            var flags = Instanced();
            if (shared[i] != null && !flags[i])
            {
                shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                flags[i] = true;
            }
            return shared[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// In this stub, positionCount stays at zero except through Clear, because no trail points
        /// are ever recorded. In Unity, moving the renderer adds points.
        /// </summary>
        public int positionCount { get; private set; }

        public void Clear() => positionCount = 0;
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;
        [NonSerialized] bool owned;

        public Mesh sharedMesh
        {
            get => meshValue;
            set { meshValue = value; owned = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (meshValue == null) { meshValue = new Mesh(); owned = true; }
                else if (!owned)
                {
                    meshValue = meshValue.Copy();
                    meshValue.name += " Instance";
                    owned = true;
                }
                return meshValue;
            }
            set { meshValue = value; owned = true; }
        }
    }
}
