/*
 * Keeps a list of bard names and hands them out at random. It draws indices from availBardNames
 * without repeats, and once that list is empty it refills it with every index. An editor
 * context-menu action fills both lists from a text file next to the data folder, and Awake
 * registers the instance as Global.maestroList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class MaestroList : MonoBehaviour
{
#pragma warning disable 0649

    public List<string> bardNames = new List<string>();
    public List<int> availBardNames = new List<int>();
    private void Awake()
    {
        Global.maestroList = this;
    }

    [ContextMenu("Import Bard Name")]
    void WorkNames()
    {
        string s = string.Empty;
        string path = Application.dataPath + "/../BardNames.txt";

        StreamReader sr = new StreamReader(path);

        int name = 0;
        while ((s = sr.ReadLine()) != null)
        {
            string[] array = s.Split(' ');
            // Keeps the first letter of the first word, then a dot, then the second word, so "Red
            // Fox" becomes "R.Fox".
            string f = array[0][0] + "." + array[1];

            bardNames.Add(f);
            availBardNames.Add(name);
            name++;
        }

        sr.Close();
    }

    public string GetBardName()
    {
        string s = string.Empty;

        if (availBardNames.Count == 0)
        {
            for (int i = 0; i < bardNames.Count; i++)
            {
                availBardNames.Add(i);
            }
        }

        int r = UnityEngine.Random.Range(0, availBardNames.Count);

        int nameIndex = availBardNames[r];
        availBardNames.RemoveAt(r);

        s = bardNames[nameIndex];

        return s;
    }
}
