/*
 * Shows one floating combat number, or MISS, over a world position. SetBar styles the text from
 * the invasion UI's per-type font size and colour, then starts a coroutine. The coroutine places
 * the text on screen, drifts it upward while fading it out, and then returns the bar to the
 * invasion UI's cub list for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatUIBar : MonoBehaviour
{
    public CanvasGroup cg;
    public Text showText;

    Vector3 offSet;

    Vector3 movementSpeed = new Vector3(0f, 20f, 0f);
    public float speed = 10f;

    public void SetBar(InvasionUIManager.CombatUIType _type, int _amount, Vector3 _position)
    {
        cg.alpha = 0f;

        showText.fontSize = Global.invasionUI.fontSize[(int)_type];
        showText.color = Global.invasionUI.colorRef[(int)_type];
        showText.text = _amount.ToString();

        // Passed as the fade rate: alpha drops by unscaledDeltaTime times this value each frame,
        // so 1 fades in about 1 second, 2 (MISS) in 0.5 seconds and 1.5 (critical) in about 0.67
        // seconds.
        float offSet = 1f;

        if (_type == InvasionUIManager.CombatUIType.Evade)
        {
            showText.text = "MISS";
            offSet = 2f;
        }

        if (_type == InvasionUIManager.CombatUIType.CriticalDamage)
        {
            offSet = 1.5f;
        }

        StartCoroutine(Thread(_position, offSet));
    }

    public IEnumerator Thread(Vector3 _pos, float _speed)
    {
        transform.SetAsLastSibling();

        float horizontalRand = Random.Range(-12f, 12f);
        
        yield return null;

        transform.position = Global.controller.WorldToScreen(_pos + offSet);

        cg.alpha = 1f;

        offSet = new Vector3(0f, 1f, 0f);

        for (float i = 1f; i > 0f; i -= Time.unscaledDeltaTime * _speed)
        {
            offSet += movementSpeed * Time.unscaledDeltaTime;

            transform.position = Global.controller.WorldToScreen(_pos) + offSet;

            transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(horizontalRand, 35f);

            cg.alpha = i;
            yield return null;
        }

        cg.alpha = 0f;

        Global.invasionUI.cub.Add(this);
    }
}
