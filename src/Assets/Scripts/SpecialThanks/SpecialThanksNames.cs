/*
 * Editor helper that removes duplicate names and spreads the rest over several text boxes.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SpecialThanksNames : MonoBehaviour
{
    public TMP_Text[] text;
    public List<string> n = new List<string>();

    /// <summary>
    /// Run from the context menu; it changes the list n in place.
    /// </summary>
    [ContextMenu("CheckDuplicate and place it")]
    public void CheckDup()
    {
        bool loop = false;
        // Names that match when upper-cased count as duplicates; the later copy is removed and the
        // scan restarts, so ["Ann", "ann", "Bo"] becomes ["Ann", "Bo"].
        while (!loop)
        {
            loop = true;
            for (int i = 0; i < n.Count; i++)
            {
                for (int k = i + 1; k < n.Count; k++)
                {
                    if (string.Equals(n[i].ToUpper(), n[k].ToUpper()))
                    {
                        n.RemoveAt(k);
                        i = 10000; // just end the for loop
                        k = 10000; // just end the for loop
                        loop = false; // re-check all
                    }
                }
            }
        }

        int j = 0;

        for (int i = 0; i < text.Length; i++)
        {
            text[i].text = string.Empty;
        }

        // Names are dealt round-robin, each followed by a newline: with 3 boxes, names 0, 3 and 6
        // go to box 0, and names 1, 4 and 7 go to box 1.
        for (int i = 0; i < n.Count; i++)
        {
            text[j].text += n[i];
            text[j].text += "\n";
            j++;
            if (j >= text.Length)
            {
                j = 0;
            }
        }
    }
}
