/*
 * Asset holding a list of earlier version names, empty until filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashData : ScriptableObject {
    public List<string> previousVersionNames = new List<string>();
}
