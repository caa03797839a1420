/*
 * Asset of staff perks, each with a name, description, icon, cubicle decal, training time and one
 * availability flag per staff role; perkString is a separate string list.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaffPerkData : ScriptableObject
{
    [System.Serializable]
    public class Perk
    {
        public string perkName;
        [Multiline]
        public string description;
        public Sprite icon;
        public Material cubicleDecal;
        public float trainTime;
        public bool[] availability = new bool[4]; //maiden, bartender, handyman, receptionist
    }

    public List<Perk> perks = new List<Perk>();
    public List<string> perkString = new List<string>();
}
