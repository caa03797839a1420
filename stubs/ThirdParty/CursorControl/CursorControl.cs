// Stand-in for CursorControl (moves the OS cursor): holds the global cursor position it was last set to.
using UnityEngine;

public static class CursorControl
{
    public static KeyCode scrollWheelKey = KeyCode.Mouse2;
    static Vector2 globalPosition;

    public static Vector2 GetGlobalCursorPos() => globalPosition;
    public static void SetGlobalCursorPos(Vector2 position) => globalPosition = position;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() => Host.resetHook += () => { globalPosition = Vector2.zero; scrollWheelKey = KeyCode.Mouse2; };
}
