/*
 * Fills the HUD's player avatar and name from Global.steamController and animates the tavern name.
 * If no avatar texture is set after Awake, the avatar object is hidden. ReflectTavernName writes
 * the current name and starts TavernNameAnimate only if it is not already running. That coroutine
 * loops for good, rereading the name each cycle: it sweeps a white colour tag across the name one
 * character at a time twice, fast then slower, pulses the text's scale twice, and waits 4 s. All
 * timing uses unscaled time, so it keeps running while the game is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAnimation : MonoBehaviour
{

    public RawImage playerAvatar;
    public Text playerName;
    public Text playerTavernName;

    /// <summary>
    /// Peak scale of a pulse, 5% taller.
    /// </summary>
    public Vector3 heightenedScale = new Vector3(1f, 1.05f, 1f);

    /// <summary>
    /// Set when the coroutine starts and never cleared in this class, so later calls only update
    /// the text.
    /// </summary>
    bool midNameAnimation;

    void Awake()
    {
        Global.uiAnimation = this;

        if (Global.steamController != null)
        {
            if (Global.steamController.playerAvatar != null)
                playerAvatar.texture = Global.steamController.playerAvatar;
            if (!string.IsNullOrEmpty(Global.steamController.playerName))
                playerName.text = Global.steamController.playerName;
        }
        if (playerAvatar.texture == null)
            playerAvatar.gameObject.SetActive(false);
    }

    public void ReflectTavernName()
    {
        playerTavernName.text = Global.tavern.tavernShowName;

        if (!midNameAnimation)
            StartCoroutine("TavernNameAnimate");
    }

    public IEnumerator TavernNameAnimate()
    {
        midNameAnimation = true;
        while (true)
        {
            const string cE = "</color>";
            const string defStart = "<color=#FFFFFF>";

            string n = Global.tavern.tavernShowName;

            if (n.Length > 0)
            {
                for (int i = 0; i < n.Length; i++)
                {
                    // Wraps exactly one character. For "Inn" at i = 1 the tag (15 characters) goes
                    // in at 1, end = 1 + 15 + 1 = 17, and the result is
                    // I<color=#FFFFFF>n</color>n. At the last character, end is clamped to the
                    // string length so the closing tag is appended.
                    string resultString = n;

                    resultString = resultString.Insert(i, defStart);
                    int end = i + defStart.Length + 1;
                    if (end >= resultString.Length)
                        end = resultString.Length;
                    resultString = resultString.Insert(end, cE);
                    playerTavernName.text = resultString;

                    yield return new WaitForSecondsRealtime(0.02f);
                }
                // Puts the plain name back between sweeps, so no tag is left on the last
                // character.
                playerTavernName.text = n;

                for (int i = 0; i < n.Length; i++)
                {
                    string resultString = n;

                    resultString = resultString.Insert(i, defStart);
                    int end = i + defStart.Length + 1;
                    if (end >= resultString.Length)
                        end = resultString.Length;
                    resultString = resultString.Insert(end, cE);
                    playerTavernName.text = resultString;

                    yield return new WaitForSecondsRealtime(0.04f);
                }
                playerTavernName.text = n;

                // Each pulse step runs for about 1/rate seconds: up about 0.17 s, down 0.25 s, up
                // about 0.11 s, then down about 0.14 s.
                for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 6f)
                {
                    playerTavernName.transform.localScale = Vector3.Lerp(Vector3.one, heightenedScale, i);
                    yield return null;
                }
                playerTavernName.transform.localScale = heightenedScale;

                for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 4f)
                {
                    playerTavernName.transform.localScale = Vector3.Lerp(heightenedScale, Vector3.one, i);
                    yield return null;
                }

                for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 9f)
                {
                    playerTavernName.transform.localScale = Vector3.Lerp(Vector3.one, heightenedScale, i);
                    yield return null;
                }
                playerTavernName.transform.localScale = heightenedScale;

                for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 7f)
                {
                    playerTavernName.transform.localScale = Vector3.Lerp(heightenedScale, Vector3.one, i);
                    yield return null;
                }
                playerTavernName.transform.localScale = Vector3.one;

                yield return new WaitForSecondsRealtime(4f);
            }
            else
                yield return new WaitForSecondsRealtime(4f);
        }
    }
}
