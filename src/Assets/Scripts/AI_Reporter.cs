/*
 * Per-character text log in which each entry is stamped with the wall-clock time and the seconds
 * since the level loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]

public class AI_Reporter : MonoBehaviour {

    public List<Log> log = new List<Log>();

    public void AddLog(string _msg)
    {
        Log l = new Log();
        l.logMsg = _msg;
        // For example "14:03:07(125.40)": wall-clock time, then level time to two decimals.
        l.timeOfLog = DateTime.Now.ToLongTimeString() + "(" + Time.timeSinceLevelLoad.ToString("F2") + ")";

        log.Add(l);
    }

    public void AddExtLog(string _msg)
    {
        // Appends to the newest entry in place, since Log is a class; with an empty list the index
        // is -1 and the List throws.
        Log l = log[log.Count-1];
        l.logMsg += _msg;
    }

}

[Serializable]
public class Log
{
    public string timeOfLog;
    public string logMsg;
}
