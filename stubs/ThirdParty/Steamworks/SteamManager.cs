// Stand-in for Steamworks.NET's SteamManager: no Steam client runs here, so Initialized is false; only a test sets it (the host's reset clears it).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; set; }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() => Host.resetHook += () => Initialized = false;
}
