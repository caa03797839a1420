/*
 * One spoken line: its mood, its text and whether a date is shown with it.
 */
using UnityEngine;

[System.Serializable]
public class Response
{
    public enum Type
    {
        Positive,
        Negative,
        Neutral,
    }

    public Type type;
    public bool showDate;
    [Multiline]
    public string lineText;
}
