// Stand-in for Unity's Object: names, deferred Destroy, Instantiate (clones with references remapped), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity also names DontSaveInBuild (16) and DontUnloadUnusedAsset (32). Here those bits exist
    /// only inside DontSave and HideAndDontSave.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aa = IsAlive(a), ba = IsAlive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Host.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj)) obj.DestroyNow();
        }
        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent == null) go.keptOnLoad = true;
            else Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(), true);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            // An original that is not a ScriptableObject, GameObject or Component fails this cast
            // with InvalidCastException. Unity can also instantiate other Object types, such as
            // materials.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
            Transform t = clone.transform;
            Vector3 pos = position ?? src.transform.position;
            Quaternion rot = rotation ?? src.transform.rotation;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (position.HasValue || worldStays) { t.position = pos; t.rotation = rot; }
            }
            else { t.position = pos; t.rotation = rot; }
            clone.prefab = false;
            Host.Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelf;
            map[src] = go;
            Transform st = src.transform;
            if (st.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)Activator.CreateInstance(st.GetType()));
            go.transform.CopyLocal(st);
            CopyFields(st, go.transform, map, true, typeof(Transform));
            map[st] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                map[c] = nc;
            }
            foreach (Transform child in st)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
                cc.prefab = false;
            }
            return go;
        }

        static readonly Dictionary<(Type, bool, Type), FieldInfo[]> fieldCache = new Dictionary<(Type, bool, Type), FieldInfo[]>();
        static FieldInfo[] CopiedFields(Type type, bool all, Type stopAt)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue((type, all, stopAt), out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != stopAt; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                        if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        list.Add(f);
                    }
                }
                return fieldCache[(type, all, stopAt)] = list.ToArray();
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all, Type stopAt = null)
        {
            foreach (var f in CopiedFields(from.GetType(), all, stopAt))
            {
                if (CopyValue(f.GetValue(from), f.FieldType, map, 0, out object v)) f.SetValue(to, v);
            }
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // Delegate fields are copied by reference, so the clone shares the source's handlers.
            // Unity does not serialize delegates, so a Unity clone does not carry them over from
            // the source.
            if (value == null || type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return true;
            if (value is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (depth > 8) return false;
            if (value is Array arr)
            {
                var et = arr.GetType().GetElementType();
                if (arr.Rank != 1) { result = arr.Clone(); return true; }
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), et, map, depth + 1, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) nl.Add(CopyValue(item, et, map, depth + 1, out var e) ? e : null);
                result = nl;
                return true;
            }
            if (vt.IsValueType) return true;
            if (!vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(Object).Assembly) return false;
            if (vt.Assembly == typeof(Object).Assembly && !vt.IsDefined(typeof(SerializableAttribute), false)) return true;
            object copy = vt.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(vt) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
            foreach (var f in CopiedFields(vt, false, null))
                if (CopyValue(f.GetValue(value), f.FieldType, map, depth + 1, out var e)) f.SetValue(copy, e);
            result = copy;
            return true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
