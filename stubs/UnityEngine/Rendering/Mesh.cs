// Stand-in for Unity's Mesh and CombineInstance: vertex and triangle arrays, bounds, and a real CombineMeshes.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = value == null ? new int[0] : (int[])value.Clone(); }
        public int vertexCount => verts.Length;
        public int subMeshCount => 1;
        public Bounds bounds { get; set; }
        public bool isReadable => true;

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
        public void SetTriangles(List<int> triangles, int submesh) => this.triangles = triangles.ToArray();
        public int[] GetTriangles(int submesh) => triangles;

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int t = 0; t + 2 < tris.Length; t += 3)
            {
                Vector3 face = Vector3.Cross(verts[tris[t + 1]] - verts[tris[t]], verts[tris[t + 2]] - verts[tris[t]]);
                n[tris[t]] += face; n[tris[t + 1]] += face; n[tris[t + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) => CombineMeshes(combine, mergeSubMeshes, useMatrices, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
        {
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var u = new List<Vector2>();
            var t = new List<int>();
            bool allNormals = true, allUvs = true;
            foreach (var ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) { Debug.LogError("Combine mesh instance is null."); continue; }
                int offset = v.Count;
                foreach (var p in m.verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                if (m.norms.Length == m.verts.Length) foreach (var p in m.norms) n.Add(useMatrices ? ci.transform.MultiplyVector(p).normalized : p);
                else allNormals = false;
                if (m.uvs.Length == m.verts.Length) u.AddRange(m.uvs);
                else allUvs = false;
                foreach (int i in m.tris) t.Add(i + offset);
            }
            verts = v.ToArray();
            norms = allNormals ? n.ToArray() : new Vector3[0];
            uvs = allUvs ? u.ToArray() : new Vector2[0];
            tris = t.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name, verts = verts, norms = norms, uvs = uvs, tris = tris };
            m.bounds = bounds;
            return m;
        }
    }
}
