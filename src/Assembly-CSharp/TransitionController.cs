/*
 * Runs the full-screen loading transition and then loads the next scene. Awake resets the master
 * mixer level and time scale, places the columns one screen-height above their resting spot, and
 * picks a path: the end-credits scene when a normal level index is 10 or more, otherwise DropCo
 * for a numbered level or for endless mode. DropCo drops the columns one after another, flashes,
 * slides them off the bottom, recolours the stage texts while stepping the loader fill, and
 * finally loads the target scene asynchronously. The sequence indexes columns, swoosh and
 * outSwoosh from 0 to 4, so each needs at least five entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;//씬

public class TransitionController : MonoBehaviour
{
    public LoadAnimator la;

    [Header("[Transition Animation] ==================================================================================================================")]
    public RectTransform[] columns;
    /// <summary>
    /// Drives both the drop and the slide-out. LerpUnclamped is used with it, so curve values above
    /// 1 carry a column past its target before it settles.
    /// </summary>
    public AnimationCurve dropCurve;
    public float dropSpeed = 0.7f;
    public float slideSpeed = 1.2f;
    public Animator anim;
    public Text stageText;
    public Text numText;
    public Color targetColor;
    public CanvasGroup flash;
    public AnimationCurve flashCurve;

    [Header("[Level Information] ======================================================================================================================")]
    public string[] levelName;
    public string[] levelTitle;
    public string[] levelStageNum;
    public Text stageTitleText;
    public Text stageNumText;

    [Header("[Sound] ======================================================================================================================")]
    public AudioMixer masterMixer;
    public AudioSource fxSpeaker;
    public AudioSource horseGallop;
    public AudioClip[] swoosh;
    public AudioClip[] outSwoosh;
    public AudioClip drop, splash, hanger;

    public EndlessModeClass em;

    void Awake()
    {
        // em is only assigned here, and it is the same reference as Global.elmc.
        em = Global.elmc;

        masterMixer.SetFloat("MasterVol", 0);
        // The fades and column moves step by Time.smoothDeltaTime, which is scaled, so a time
        // scale of 0 carried over from the previous scene would stall every loop.
        UnityEngine.Time.timeScale = 1;
        CalculateColumnSize();

        // Stays true when Global.elmc is null, so a missing endless-mode object is treated as a
        // normal level.
        bool normalLevel = true;
        if (Global.elmc != null)
        {
            if (Global.elmc.isEndlessMode == true)
            {
                normalLevel = false;
            }
        }

        if (normalLevel == true)
        {
            if (Global.levelToLoad < 10)
            {
                StartCoroutine(DropCo(true));
                Global.horseGallop = horseGallop;
                // The gallop source is stored in Global and kept alive so it can keep playing
                // across the scene load that ends DropCo.
                DontDestroyOnLoad(horseGallop.gameObject);
            }
            else if (Global.levelToLoad >= 10)
            {
                Debug.Log("End Credit");
                // Started by name, so only the string form of StopCoroutine can stop it.
                StartCoroutine("GoToEndCredit");
            }
        }
        else if (normalLevel == false)
        {
            StartCoroutine(DropCo(false));
            Global.horseGallop = horseGallop;
            DontDestroyOnLoad(horseGallop.gameObject);
        }
    }
    public System.Collections.IEnumerator GoToEndCredit()
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync("EndCredit");//씬을 비동기로 불러옴
        while (!ao.isDone)
        {
            yield return null;
        }
    }

    private void CalculateColumnSize()
    {
        // Both operands are ints, so the division truncates before the float conversion; for
        // example, 1366 px over 5 columns gives 273 px each. An empty columns array would throw
        // here.
        float width = Screen.width / columns.Length;
        float height = Screen.height;

        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].sizeDelta = new Vector2(width, height);
            // Columns sit side by side at x = i * width, each a full screen height above y = 0,
            // which is where DropColumn brings it to rest.
            columns[i].anchoredPosition = new Vector2(i * width, height);
        }
    }

    private void SetStageText()
    {
        // For index 10 or more both texts keep whatever they already show.
        if (Global.levelToLoad < 10)
        {
            stageTitleText.text = levelTitle[Global.levelToLoad];
            stageNumText.text = levelStageNum[Global.levelToLoad];
        }
    }

    public System.Collections.IEnumerator DropCo(bool _isNormalLevel)
    {
        if (_isNormalLevel == true)
        {
            SetStageText();
        }
        else if (_isNormalLevel == false)
        {
            stageTitleText.text = "Drink up before the next one";
            stageNumText.text = "Endless Journey Mode";
        }

        // Holds the stage text on screen for 2 s of real time before any column moves.
        yield return new WaitForSecondsRealtime(2f);

        yield return new WaitForEndOfFrame();

        // Each drop starts 0.2 s after the previous one. All of them run for the same time, so
        // waiting on the last one means all have landed.
        StartCoroutine(DropColumn(0));
        yield return new WaitForSecondsRealtime(0.2f);
        StartCoroutine(DropColumn(1));
        yield return new WaitForSecondsRealtime(0.2f);
        StartCoroutine(DropColumn(2));
        yield return new WaitForSecondsRealtime(0.2f);
        StartCoroutine(DropColumn(3));
        yield return new WaitForSecondsRealtime(0.2f);
        yield return StartCoroutine(DropColumn(4));

        fxSpeaker.PlayOneShot(drop);
        StartCoroutine("Flash");//페이드 인 부분

        // Enables the Animator here so its animation starts together with the splash sound.
        anim.enabled = true;
        fxSpeaker.PlayOneShot(splash);
        yield return new WaitForSecondsRealtime(1f);
        StartCoroutine(SDropColumn(0));
        yield return new WaitForSecondsRealtime(0.1f);
        StartCoroutine(SDropColumn(1));
        yield return new WaitForSecondsRealtime(0.1f);
        StartCoroutine(SDropColumn(2));
        yield return new WaitForSecondsRealtime(0.1f);
        StartCoroutine(SDropColumn(3));
        yield return new WaitForSecondsRealtime(0.1f);
        // Slide-outs are staggered by 0.1 s. Waiting on column 4 finishes the slide before the
        // curtain and gallop start.
        yield return StartCoroutine(SDropColumn(4));

        // Started on the LoadAnimator, so the curtain coroutine runs on that component rather than
        // on this one.
        la.StartCoroutine("ShowCurtain");
        horseGallop.Play();

        Color numStartColor = numText.color;
        Color stageStartColor = stageText.color;

        yield return new WaitForSecondsRealtime(0.4f);

        fxSpeaker.PlayOneShot(hanger);

        // The loop counter stops below 1, so the assignments after the loop make sure both texts
        // end exactly on targetColor.
        for (float i = 0; i < 1; i += Time.smoothDeltaTime)
        {
            stageText.color = Color.Lerp(stageStartColor, targetColor, i);
            numText.color = Color.Lerp(numStartColor, targetColor, i);
            yield return null;
        }

        stageText.color = targetColor;
        numText.color = targetColor;


        // The loader fill is stepped through the ranges 0–7, 7–12 and 12–20 around the outline
        // fade that follows.
        la.SetLoadFill(0, 7);
        yield return new WaitForSecondsRealtime(2.4f);

        // Both texts need an Outline component. The fade below uses the number text's outline
        // colour as the start colour for both outlines.
        var numTextOL = numText.GetComponent<Outline>();
        var stageTextOL = stageText.GetComponent<Outline>();

        var startColor = numTextOL.effectColor;

        la.SetLoadFill(7, 12);
        for (float i = 0; i < 1; i += Time.smoothDeltaTime)
        {
            numTextOL.effectColor = Color.Lerp(startColor, new Color(0, 0, 0), i);
            stageTextOL.effectColor = Color.Lerp(startColor, new Color(0, 0, 0), i);
            yield return null;
        }

        la.SetLoadFill(12, 20);
        numTextOL.effectColor = new Color(0, 0, 0);
        stageTextOL.effectColor = new Color(0, 0, 0);


        if (_isNormalLevel == true)
        {
            // A normal level loads the scene at levelName[Global.levelToLoad]. Endless mode takes
            // its scene name from Global.elmc.
            AsyncOperation ao = SceneManager.LoadSceneAsync(levelName[Global.levelToLoad]);//씬을 비동기로 불러옴
            while (!ao.isDone)
            {
                yield return null;
            }
        }

        if (_isNormalLevel == false)
        {
            AsyncOperation ao = SceneManager.LoadSceneAsync(Global.elmc.stageName);//씬을 비동기로 불러옴
            while (!ao.isDone)
            {
                yield return null;
            }
        }
    }

    public System.Collections.IEnumerator DropColumn(int _num)
    {
        // Vector2 is a value type, so pos can be changed while posStart keeps the original height.
        Vector2 pos = columns[_num].anchoredPosition; // 컬럼의 현재 위치
        Vector2 posStart = columns[_num].anchoredPosition; // 컬럼의 현재 위치

        fxSpeaker.PlayOneShot(swoosh[_num]);

        // Advances at dropSpeed per second of smoothed time. At 0.7 a drop takes about 1 / 0.7 ≈
        // 1.43 s.
        for (float i = 0; i < 1; i += Time.smoothDeltaTime * dropSpeed)
        {
            pos.y = Mathf.LerpUnclamped(posStart.y, 0, dropCurve.Evaluate(i));

            columns[_num].anchoredPosition = pos;
            yield return null;
        }

        // Snaps to exactly 0, because the loop ends on the last curve sample below t = 1.
        pos.y = 0;
        columns[_num].anchoredPosition = pos;
    }

    public System.Collections.IEnumerator SDropColumn(int _num)
    {
        Vector2 pos = columns[_num].anchoredPosition; // 컬럼의 현재 위치
        Vector2 posStart = columns[_num].anchoredPosition; // 컬럼의 현재 위치
        

        fxSpeaker.PlayOneShot(outSwoosh[_num]);

        // At a slideSpeed of 1.2 the slide takes about 0.83 s. It reuses dropCurve, with
        // -Screen.height as the end point.
        for (float i = 0; i < 1; i += Time.smoothDeltaTime * slideSpeed)
        {
            
            pos.y = Mathf.LerpUnclamped(posStart.y, -Screen.height, dropCurve.Evaluate(i
                ));

            columns[_num].anchoredPosition = pos;
            yield return null;
        }

        pos.y = - Screen.height;
        columns[_num].anchoredPosition = pos;
    }

    /// <summary>
    /// Plays flashCurve on the flash group's alpha over about one second of scaled time, then
    /// forces it to 0 so the flash always ends invisible.
    /// </summary>
    public System.Collections.IEnumerator Flash()
    {
        for (float i = 0; i < 1; i += Time.smoothDeltaTime)
        {
            flash.alpha = flashCurve.Evaluate(i);
            yield return null;
        }

        flash.alpha = 0;
    }
}
