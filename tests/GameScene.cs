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

/// <summary>
/// Each scene resets the one engine and Global's statics, which is why the assembly runs its tests
/// one at a time.
/// </summary>
public class GameScene : IDisposable
{
    /// <summary>
    /// These statics initialise top to bottom; globals must stay first because the next two read
    /// it.
    /// </summary>
    static readonly FieldInfo[] globals = typeof(Global).GetFields(BindingFlags.Public | BindingFlags.Static);
    /// <summary>
    /// The values Global's statics held when this class was first used; Restart puts them back.
    /// </summary>
    static readonly object[] globalsAtStart = globals.Select(f => f.GetValue(null)).ToArray();
    /// <summary>
    /// Types of Global's fields that come from the game: Make never builds one, and Wake links each
    /// to the single instance in the scene.
    /// </summary>
    static readonly HashSet<Type> singletons = new HashSet<Type>(globals.Select(f => f.FieldType).Where(t => t.Assembly == typeof(Global).Assembly));
    /// <summary>
    /// Built once per run by reading the game's IL.
    /// </summary>
    static readonly HashSet<FieldInfo> assigned = AssignedFields();
    /// <summary>
    /// Length of every filled array of values, strings or engine components.
    /// </summary>
    public const int ArrayLength = 12;
    /// <summary>
    /// Objects added since the last Wake; they stay inactive until it.
    /// </summary>
    protected readonly List<GameObject> roots = new List<GameObject>();
    public readonly string gameFolder;

    public GameScene() : this(null) { }

    // A scene that the running game loads next: the engine, Global and the game folder stay as they are.
    protected GameScene(GameScene running)
    {
        // Both scenes share one folder, so disposing either one deletes it.
        if (running != null)
        {
            gameFolder = running.gameFolder;
            return;
        }
        Restart();
        // A fresh folder per test ("N" gives 32 hex digits, no hyphens), so one test's files never
        // reach another.
        gameFolder = Path.Combine(Path.GetTempPath(), "tavern-" + Guid.NewGuid().ToString("N"));
        // The data folder sits inside the game folder, so anything written under dataPath is
        // removed with it.
        Application.dataPath = Path.Combine(gameFolder, "TavernTycoon_Data");
        Directory.CreateDirectory(Application.dataPath);
    }

    // The game quits and starts again: a clean engine and fresh statics; the game folder stays.
    public static void Restart()
    {
        Host.Reset();
        Host.logToConsole = false;
        // A fixed seed gives every test the same random draws, and the exact numbers the tests
        // assert depend on it.
        UnityEngine.Random.InitState(0);
        // Restores every static, so one test's managers never reach the next.
        for (int i = 0; i < globals.Length; i++) globals[i].SetValue(null, globalsAtStart[i]);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(gameFolder)) Directory.Delete(gameFolder, true);
    }

    public string GamePath(string name) => Path.Combine(gameFolder, name);

    // A root object of the scene, inactive until Wake, holding T with its inspector fields filled.
    public T Add<T>(string name = null) where T : Component => (T)Add(typeof(T), name);
    /// <summary>
    /// Inactive, so no Awake or OnEnable runs before Wake links its fields. The name defaults to
    /// the type's name.
    /// </summary>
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
        // At depth 2, created components, assets and serialisable classes are filled at depth 1
        // and theirs at depth 0, where arrays come out empty and engine objects null.
        Fill(c, 2);
        return c;
    }

    // A child object under parent, holding T with its inspector fields filled.
    public T Child<T>(Component parent, string name) where T : Component
    {
        // The child is not a root, but Wake still reaches it through its root's children.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return (T)AddTo(go, typeof(T));
    }

    // Activates the scene: the references to the scene's managers are linked, then Awake and OnEnable run
    // with every field in place, and Start on the first frame.
    public void Wake()
    {
        // Inactive components are included, since every root is still inactive here.
        var all = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToArray();
        // Walks the game's base types; DeclaredOnly visits each field once. A field is linked only
        // when the game never stores to it, it is empty or destroyed, and exactly one component in
        // the scene is of its type, subclasses counted. With none or several it stays empty.
        foreach (var c in all)
            for (Type t = c.GetType(); t.Assembly == typeof(Global).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (singletons.Contains(f.FieldType) && !assigned.Contains(f) && !(Object)f.GetValue(c) && all.Count(f.FieldType.IsInstanceOfType) == 1)
                        f.SetValue(c, all.First(f.FieldType.IsInstanceOfType));
        // Activation comes after linking, so Awake and OnEnable see every field set. Roots wake in
        // the order they were added.
        foreach (var go in roots.ToArray()) go.SetActive(true);
        // A later Wake activates only objects added after this one.
        roots.Clear();
    }

    /// <summary>
    /// One Host.Step per frame; the first runs the Start calls that Wake left pending.
    /// </summary>
    public static void Frames(int count) { for (int i = 0; i < count; i++) Host.Step(); }

    // The player's click on a button, toggle or other widget.
    public static void Click(Component widget) =>
        ExecuteEvents.Execute(widget.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

    /// <summary>
    /// Stops at the first engine or System type, so only the fields of the game's and plain classes
    /// are filled.
    /// </summary>
    void Fill(object target, int depth)
    {
        for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Skipped: [NonSerialized] and readonly fields, engine-object fields the game
                // stores to itself, and fields already set. A destroyed engine object counts as
                // empty. Value-type fields always hold a boxed value, so they keep their defaults.
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || assigned.Contains(f) && typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(target) is object v && !(v is Object o && !o)) continue;
                // Owner is null inside an asset or a plain class, so there arrays come out empty
                // and engine-object fields stay null.
                object value = Make(f.FieldType, target as Component, f.Name, depth);
                if (value != null) f.SetValue(target, value);
            }
    }

    object Make(Type type, Component owner, string name, int depth)
    {
        // An empty string, as the inspector gives.
        if (type == typeof(string)) return "";
        // Missing art: a sheet or a set of clips holds one blank placeholder.
        if (type == typeof(Sprite[])) return new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero) };
        if (type == typeof(Texture2D[])) return new[] { new Texture2D(1, 1) };
        // One second of mono sound: 44100 samples at 44100 Hz.
        if (type == typeof(AudioClip[])) return new[] { AudioClip.Create(name, 44100, 1, 44100, false) };
        if (type.IsArray)
        {
            // An inspector array of values or widgets: the helper gives it a year's worth of entries.
            var element = type.GetElementType();
            // Arrays of game components or assets do not count here and stay empty.
            bool widgets = element.IsValueType || element == typeof(string) || typeof(Component).IsAssignableFrom(element) && element.Assembly == typeof(Object).Assembly;
            var array = Array.CreateInstance(element, owner == null || depth <= 0 || !widgets ? 0 : ArrayLength);
            // Each element gets the same owner and depth and is named after the field plus its
            // index, e.g. "icons0" to "icons11".
            for (int i = 0; i < array.Length; i++) array.SetValue(element.IsValueType ? Activator.CreateInstance(element) : Make(element, owner, name + i, depth), i);
            return array;
        }
        // Any List comes back empty, whatever its element type.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (owner == null || depth <= 0) return null;
            if (singletons.Contains(type)) return null;
            // A game component already held once under the roots is shared. With none or several,
            // a new one is made.
            if (type.Assembly == typeof(Global).Assembly && roots.SelectMany(r => r.GetComponentsInChildren(type, true)).ToArray() is var held && held.Length == 1) return held[0];
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (type == typeof(Transform)) return Child(owner, name);
            // The first concrete subclass in the assembly's type order, or null if there is none.
            if (type.IsAbstract) type = type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
            if (type == typeof(AnimationClip)) return new AnimationClip { name = name };
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(UnityEngine.Audio.AudioMixer)) return new UnityEngine.Audio.AudioMixer(name);
            if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = ScriptableObject.CreateInstance(type);
                // Engine assets keep Unity's defaults; game assets are filled one level shallower.
                if (type.Assembly != typeof(Object).Assembly) Fill(asset, depth - 1);
                return asset;
            }
            // Null when there is no concrete type, or for an engine asset other than those above.
            if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
            var child = Child(owner, name).gameObject;
            // The RectTransform goes on first, as UI objects have one in a scene.
            if (type.Namespace == "UnityEngine.UI" || type == typeof(CanvasGroup)) child.AddComponent<RectTransform>();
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

    // The fields the game itself stores to (or passes by ref) at run time, editor menu tools aside: Unity leaves them null until it does.
    static HashSet<FieldInfo> AssignedFields()
    {
        // As ushort, a two-byte opcode keys as 0xFE00 plus its second byte, the same way the loop
        // reads it.
        var codes = typeof(System.Reflection.Emit.OpCodes).GetFields().Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)).ToDictionary(o => (ushort)o.Value);
        var found = new HashSet<FieldInfo>();
        foreach (var type in typeof(Global).Assembly.GetTypes())
            foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Cast<MethodBase>()
                .Concat(type.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                // Instance constructors are skipped so field initialisers do not count as the game
                // storing to a field. [ContextMenu] methods are editor tools.
                if (m.IsConstructor && !m.IsStatic || m.IsDefined(typeof(ContextMenu), false)) continue;
                byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                for (int i = 0; il != null && i < il.Length;)
                {
                    ushort value = il[i] == 0xFE ? (ushort)(0xFE00 | il[i + 1]) : il[i];
                    var op = codes[value];
                    i += op.Size;
                    // Stfld stores and Ldflda takes an address for ref or out. Both carry a 4-byte
                    // field token, which may name a field of any type. Static stores are not
                    // counted.
                    if (op == System.Reflection.Emit.OpCodes.Stfld || op == System.Reflection.Emit.OpCodes.Ldflda) found.Add(type.Module.ResolveField(BitConverter.ToInt32(il, i), type.IsGenericType ? type.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null));
                    // Skips the operand. A switch holds a 4-byte count and then one 4-byte target
                    // each, so 3 targets skip 16 bytes.
                    i += op.OperandType switch
                    {
                        System.Reflection.Emit.OperandType.InlineNone => 0,
                        System.Reflection.Emit.OperandType.ShortInlineBrTarget or System.Reflection.Emit.OperandType.ShortInlineI or System.Reflection.Emit.OperandType.ShortInlineVar => 1,
                        System.Reflection.Emit.OperandType.InlineVar => 2,
                        System.Reflection.Emit.OperandType.InlineI8 or System.Reflection.Emit.OperandType.InlineR => 8,
                        System.Reflection.Emit.OperandType.InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, i),
                        _ => 4
                    };
                }
            }
        return found;
    }

    static Transform Child(Component owner, string name)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the child's local pose, so it sits at the owner's
        // position.
        go.transform.SetParent(owner.transform, false);
        return go.transform;
    }
}
