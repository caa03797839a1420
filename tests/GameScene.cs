// The host's part for the tests: builds the objects a scene or prefab would hold, fills their
// inspector fields as Unity's deserialisation does, and gives each test a clean engine, a clean
// Global and its own game folder. It holds no game logic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class GameScene : IDisposable
{
    static readonly FieldInfo[] globals = typeof(Global).GetFields(BindingFlags.Public | BindingFlags.Static);
    static readonly HashSet<Type> singletons = new HashSet<Type>(globals.Select(f => f.FieldType).Where(t => t.Assembly == typeof(Global).Assembly));
    readonly List<GameObject> roots = new List<GameObject>();
    public readonly string gameFolder;

    public GameScene()
    {
        Restart();
        gameFolder = Path.Combine(Path.GetTempPath(), "tavern-" + Guid.NewGuid().ToString("N"));
        Application.dataPath = Path.Combine(gameFolder, "TavernTycoon_Data");
        Directory.CreateDirectory(Application.dataPath);
    }

    // The game quits and starts again: a clean engine and fresh statics; the game folder stays.
    public static void Restart()
    {
        Host.Reset();
        Host.logToConsole = false;
        foreach (var f in globals) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        typeof(Global).TypeInitializer.Invoke(null, null);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(gameFolder)) Directory.Delete(gameFolder, true);
    }

    public string GamePath(string name) => Path.Combine(gameFolder, name);

    // A root object of the scene, inactive until Wake, holding T with its inspector fields filled.
    public T Add<T>(string name = null) where T : Component => (T)Add(typeof(T), name);
    public Component Add(Type type, string name = null)
    {
        var go = new GameObject(name ?? type.Name);
        go.SetActive(false);
        roots.Add(go);
        return AddTo(go, type);
    }

    // Another component on an object of the scene, as the scene holds it.
    public T AddTo<T>(Component on) where T : Component => (T)AddTo(on.gameObject, typeof(T));
    public Component AddTo(GameObject go, Type type)
    {
        var c = go.AddComponent(type);
        Fill(c, 2);
        return c;
    }

    // A child object under parent, holding T with its inspector fields filled.
    public T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return (T)AddTo(go, typeof(T));
    }

    // Activates the scene: Awake and OnEnable run with every field in place, Start on the first frame.
    public void Wake()
    {
        foreach (var go in roots.ToArray()) go.SetActive(true);
        roots.Clear();
    }

    public static void Frames(int count) { for (int i = 0; i < count; i++) Host.Step(); }

    // The player's click on a button, toggle or other widget.
    public static void Click(Component widget) =>
        ExecuteEvents.Execute(widget.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

    void Fill(object target, int depth)
    {
        for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(target) is object v && !(v is Object o && !o)) continue;
                object value = Make(f.FieldType, target as Component, f.Name, depth);
                if (value != null) f.SetValue(target, value);
            }
    }

    object Make(Type type, Component owner, string name, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (owner == null || depth <= 0) return null;
            if (singletons.Contains(type)) return null;
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (type == typeof(Transform)) return Child(owner, name);
            if (type.IsAbstract) type = type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
            var child = Child(owner, name).gameObject;
            var c = child.AddComponent(type);
            if (type.Assembly != typeof(Object).Assembly) Fill(c, depth - 1);
            return c;
        }
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && depth > 0)
        {
            var obj = Activator.CreateInstance(type);
            Fill(obj, depth - 1);
            return obj;
        }
        return null;
    }

    static Transform Child(Component owner, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return go.transform;
    }
}
