/*
 * Shows the tavern's open state on a signboard and runs a countdown display made of two decals.
 * Opening switches the material and gives the board a physics push, and hovering while open gives
 * it a smaller push. StartTimer fades the decals in and starts a loop that shrinks the fill decal
 * as SetTimer lowers the remaining amount. EndTimer fades them out. SpeedUp and NormalSpeed pass
 * straight through to Global.tavern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ThreeEyedGames;

public class Signboard : MonoBehaviour
{
    public Material closedMat;
    public Material openMat;
    public Renderer child;
    Transform pusherTrans;

    public ThreeEyedGames.Decal baseDecal;
    public ThreeEyedGames.Decal fillDecal;

    private float timerAmount;
    private float startTimer;
    private IEnumerator timerAnimatorCo;

    public GameObject signBoardDetector;
    public Rigidbody board;

    /// <summary>
    /// Starts far in the past so the first hover always pushes the board.
    /// </summary>
    private float lastImpulse = -1000f;
    private void Awake()
    {
        child.sharedMaterial = closedMat;
    }
    void OnMouseEnter()
    {
        if (Global.tavern.isOpen)
        {
            // Limits hover pushes to one every 6 seconds of level time.
            if (Time.timeSinceLevelLoad - lastImpulse >= 6f)
            {
                board.AddRelativeForce(new Vector3(0f, 0f, 3f), ForceMode.Impulse);
                lastImpulse = Time.timeSinceLevelLoad;
            }
        }
    }

    /// <summary>
    /// Only true is handled: it fades a visible timer out, stops the fill loop, switches to the
    /// open material and gives a stronger push than hovering does.
    /// </summary>
    public void ShowTavernStatus(bool _status)
    {        
        if (_status) // Open
        {
            if (baseDecal.Fade > 0f)
            {
                StartCoroutine(ShowTimer(false));
            }

            if (timerAnimatorCo != null)
            {
                StopCoroutine(timerAnimatorCo);
            }
            child.sharedMaterial = openMat;

            board.AddRelativeForce(new Vector3(0f, 0f, 10f), ForceMode.Impulse);
        }
    }

    public void SpeedUp()
    {
        Global.tavern.SpeedUp();
    }
    public void NormalSpeed()
    {
        Global.tavern.NormalSpeed();
    }

    /// <summary>
    /// startTimer keeps the full amount as the 100% reference for TimerAnimator.
    /// </summary>
    public void StartTimer(float _amount)
    {
        startTimer = _amount;
        StartCoroutine(ShowTimer(true));
        SetTimer(_amount);
        if (timerAnimatorCo != null)
        {
            StopCoroutine(timerAnimatorCo);
        }
        timerAnimatorCo = TimerAnimator();
        StartCoroutine(timerAnimatorCo);
    }
    public void SetTimer(float _amount)
    {
        timerAmount = _amount;
    }
    public void EndTimer()
    {
        StartCoroutine(ShowTimer(false));
    }
    /// <summary>
    /// Fill size is 0.2 plus 3.8 times the fraction left: a full timer gives 4.0, half gives 2.1
    /// and an empty one gives 0.2; the clamp keeps values outside 0 to the start amount inside that
    /// range.
    /// </summary>
    public IEnumerator TimerAnimator()
    {
        while (true)
        {
            // 0.2 is the smallest size
            float adjSize = ((timerAmount / startTimer) * 3.8f ) + 0.2f;
            yield return null;

            adjSize = Mathf.Clamp(adjSize, 0.2f, 4f);
            yield return null;
            // Only X and Z scale with time; Y stays at 0.2.
            fillDecal.transform.localScale = new Vector3(adjSize, 0.2f, adjSize);
            yield return null;
        }
    }

    /// <summary>
    /// Fades both decals between 0 and 0.4 over about one second; the detector is turned on before
    /// the fade in and off only after the fade out.
    /// </summary>
    public IEnumerator ShowTimer(bool _show)
    {
        if (_show)
        {
            signBoardDetector.SetActive(true);
            for (float i = 0f; i < 1f; i += Time.deltaTime)
            {
                baseDecal.Fade = i * 0.4f;
                fillDecal.Fade = i * 0.4f;
                yield return null;
            }
            baseDecal.Fade = 0.4f;
            fillDecal.Fade = 0.4f;
        }
        if (!_show)
        {
            for (float i = 1f; i > 0f; i -= Time.deltaTime)
            {
                baseDecal.Fade = i * 0.4f;
                fillDecal.Fade = i * 0.4f;
                yield return null;
            }
            baseDecal.Fade = 0f;
            fillDecal.Fade = 0f;
            signBoardDetector.SetActive(false);
        }
    }
}
