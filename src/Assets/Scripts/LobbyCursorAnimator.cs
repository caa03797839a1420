/*
 * Animates the mouse cursor by cycling the idle textures at one frame every 0.03 seconds, starting
 * in Start. Settings can switch between the system cursor, a static first idle frame and the
 * animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LobbyCursorAnimator : MonoBehaviour
{

    public Vector2 idleHotSpot;
    
    public Texture2D[] idle;

    void Start()
    {
        StartCoroutine("IdleCursorCo");
    }

    /// <summary>
    /// StopAllCoroutines ends any running animation first, so a static cursor is not replaced on
    /// the next frame. A value other than 0, 1 or 2 only stops the animation.
    /// </summary>
    public void SetCursorAccordingToSettings()
    {
        StopAllCoroutines();
        if (Global.options.cursorSettings == 0)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        if (Global.options.cursorSettings == 1)
        {
            Cursor.SetCursor(idle[0], Vector2.zero, CursorMode.Auto);
        }
        if (Global.options.cursorSettings == 2)
        {
            StartCoroutine("IdleCursorCo");
        }
    }

    public System.Collections.IEnumerator IdleCursorCo()
    {
        int i;
        // With no frames the inner loop would never yield, so the coroutine ends at once instead
        // of looping forever.
        if (idle.Length == 0)
        {
            yield break;
        }
        while (true)
        {
            i = 0;
            while (i < idle.Length)
            {
                Cursor.SetCursor(idle[i], idleHotSpot, CursorMode.Auto);
                yield return new WaitForSeconds(0.03f);
                i++;
            }
        }
    }

    [ContextMenu("SetIdleCursor")]
    public void SetIdleC()
    {
        string s = "/_Cursor/bread/";

        string path = Application.dataPath + s;

        DirectoryInfo di = new DirectoryInfo(path);

        FileInfo[] rgFiles = di.GetFiles("*.png");

        idle = new Texture2D[rgFiles.Length];

        for (int i = 0; i < idle.Length; i++)
        {
        }
    }
}
