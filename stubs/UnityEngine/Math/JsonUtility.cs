// Stand-in for Unity's JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly JsonSerializerOptions stringOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0, prettyPrint ? 0 : -1);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || IsUnityObject(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, type);
            }
        }

        static void WriteObject(StringBuilder sb, object obj, int depth, int indent)
        {
            var fields = depth <= MaxDepth ? Fields(obj.GetType()) : new FieldInfo[0];
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, indent, 1);
                sb.Append(JsonSerializer.Serialize(fields[i].Name, stringOptions)).Append(indent >= 0 ? ": " : ":");
                WriteValue(sb, fields[i].FieldType, fields[i].GetValue(obj), depth + 1, indent >= 0 ? indent + 1 : -1);
            }
            if (fields.Length > 0) NewLine(sb, indent, 0);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, int indent, int extra)
        {
            if (indent >= 0) sb.Append('\n').Append(' ', (indent + extra) * 4);
        }

        static void WriteValue(StringBuilder sb, Type t, object value, int depth, int indent)
        {
            if (t == typeof(string)) sb.Append(JsonSerializer.Serialize((string)value ?? "", stringOptions));
            else if (t == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float)) sb.Append(FormatReal(((float)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (t == typeof(double)) sb.Append(FormatReal(((double)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (t == typeof(char)) sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (ElementType(t) is Type et)
            {
                sb.Append('[');
                int count = 0;
                if (value != null)
                    foreach (var item in (IEnumerable)value)
                    {
                        if (count++ > 0) sb.Append(',');
                        NewLine(sb, indent, 1);
                        WriteValue(sb, et, item, depth, indent >= 0 ? indent + 1 : -1);
                    }
                if (count > 0) NewLine(sb, indent, 0);
                sb.Append(']');
            }
            else WriteObject(sb, value ?? CreateInstance(t), depth, indent);
        }

        static string FormatReal(string s) => s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s;

        static object ReadObject(JsonElement e, Type t)
        {
            object obj = CreateInstance(t);
            foreach (var f in Fields(t))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                try { f.SetValue(obj, ReadValue(v, f.FieldType)); }
                catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException || ex is OverflowException || ex is InvalidCastException) { }
            }
            return obj;
        }

        static object ReadValue(JsonElement v, Type t)
        {
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            if (t == typeof(float)) return (float)v.GetDouble();
            if (t == typeof(double)) return v.GetDouble();
            if (t.IsPrimitive)
                return v.TryGetInt64(out long l) ? Convert.ChangeType(l, t, CultureInfo.InvariantCulture)
                    : Convert.ChangeType(Math.Truncate(v.GetDouble()), t, CultureInfo.InvariantCulture);
            if (ElementType(t) is Type et)
            {
                if (v.ValueKind != JsonValueKind.Array) throw new InvalidOperationException();
                var items = new List<object>();
                foreach (var item in v.EnumerateArray()) items.Add(ReadValue(item, et));
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) throw new InvalidOperationException();
            return ReadObject(v, t);
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (var b = type; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                {
                    if (b.Namespace == "UnityEngine" && IsUnityObject(b)) break;
                    chain.Insert(0, b);
                }
                var fields = new List<FieldInfo>();
                foreach (var b in chain)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || HasAttribute(f, "SerializeField")) && IsSerializable(f.FieldType))
                            fields.Add(f);
                return fieldCache[type] = fields.ToArray();
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum) return true;
            if (ElementType(t) is Type et) return ElementType(et) == null && IsSerializable(et);
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || IsUnityObject(t)) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsUnityObject(Type t)
        {
            for (var b = t; b != null; b = b.BaseType)
                if (b.FullName == "UnityEngine.Object") return true;
            return false;
        }

        static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (var a in f.CustomAttributes)
                if (a.AttributeType.Name == name || a.AttributeType.Name == name + "Attribute") return true;
            return false;
        }

        static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
