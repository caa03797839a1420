// Stand-in for Unity's renderers and MeshFilter: they hold materials, meshes and flags; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Renderer : Component
    {
        bool enabledValue = true;
        Material[] shared = new Material[0];
        [NonSerialized] bool[] instanced = new bool[0];

        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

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

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) InstanceAt(i);
                return (Material[])shared.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < instanced.Length; i++) instanced[i] = true;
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
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public float widthMultiplier { get; set; } = 1f;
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
