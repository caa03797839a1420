// Stand-in for Unity's Mesh and CombineInstance: vertex and triangle arrays, bounds, and a real CombineMeshes.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true, false);
        /// <summary>
        /// mergeSubMeshes and hasLightmapData are ignored in this stub, so all instances end up in
        /// one triangle list; in Unity, passing false for mergeSubMeshes keeps one submesh per
        /// instance.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) { Debug.LogError("Combine mesh instance is null."); continue; }
                int offset = v.Count;
                foreach (var p in m.verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (int i in m.tris) t.Add(i + offset);
            }
            verts = v.ToArray();
            tris = t.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name, verts = verts, tris = tris };
            m.bounds = bounds;
            return m;
        }
    }
}
