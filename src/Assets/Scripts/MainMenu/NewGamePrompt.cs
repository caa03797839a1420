/*
 * Runs the new-game prompt. It shows one canvas group at a time, stores the chosen difficulty both
 * here and in Global.currentDifficulty, and fades a set of decorative canvas groups in and out.
 * Start selects difficulty 2 and starts one endless fade coroutine for each entry in lightCG.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewGamePrompt : MonoBehaviour {

    public CanvasGroup[] cg;
    public Sprite disBtn;
    public Sprite enaBtn;

    /// <summary>
    /// Indexed by currentDiff together with diffColor, so both arrays need an entry for every index
    /// passed to SelectDifficulty (0 to 4 here).
    /// </summary>
    private string[] diffString = new string[5] { "Very Easy", "Easy", "Normal", "Hard", "Tycoon" };
    public Text diffText;
    public Color[] diffColor = new Color[5];

    public CanvasGroup[] lightCG;

    public int currentDiff = 1;

    void Start() {
        SelectDifficulty(2);

        for (int i = 0; i < lightCG.Length; i++) {
            StartCoroutine("LightCo", lightCG[i]);
        }
    }

    public void ShowCG(int _num) {
        for (int i = 0; i < cg.Length; i++) {

            if (i == _num) {
                cg[i].alpha = 1;
            }
            else if (i != _num) {
                cg[i].alpha = 0;
            }
        }
    }

    public void HideAll() {
        for (int i = 0; i < cg.Length; i++) {
            cg[i].alpha = 0;
        }
    }

    public void SelectDifficulty(int _num) {
        currentDiff = _num;
        Global.currentDifficulty = currentDiff;
        diffText.GetComponent<Animator>().SetTrigger("Change");
        // The label's colour and text change 0.1 seconds after the Animator's Change trigger. A
        // second call inside that window queues another Invoke, and both read the latest
        // currentDiff.
        Invoke("ReflectDiffText", 0.1f);
    }

    void ReflectDiffText() {
        diffText.color = diffColor[currentDiff];
        diffText.text = diffString[currentDiff];
    }

    public IEnumerator LightCo(CanvasGroup _cg) {
        // Each light gets a random start delay of 0 to 2 s and a speed of 0.2 to 0.5 alpha per
        // second. A fade therefore takes 2 to 5 s, and the lights drift out of step.
        float r = Random.Range(0f, 2f);
        float speed = Random.Range(0.2f, 0.5f);

        yield return new WaitForSeconds(r);

        while (true) {

            for (float i = 0; i < 1f; i += Time.deltaTime * speed) {
                _cg.alpha = i;
                yield return null;
            }
            _cg.alpha = 1f;
            yield return new WaitForSeconds(0.3f);
            for (float i = 1; i > 0f; i -= Time.deltaTime * speed) {
                _cg.alpha = i;
                yield return null;
            }
            _cg.alpha = 0f;
            yield return new WaitForSeconds(0.3f);

        }  // end while
    }    // end light coroutine

}
