/*
 * Asset holding a list of Magazine entries, empty until filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagazineDataClass : ScriptableObject
{
    public List<Magazine> mags = new List<Magazine>();
}
