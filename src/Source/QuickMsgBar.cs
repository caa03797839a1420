/*
 * One on-screen message bar: it takes a colour index and text, plays its show animation for 18
 * seconds, then hides and returns to the controller's free pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class QuickMsgBar : MonoBehaviour {

    public Image typeColor;
    public Text msgText;

    public Animator anim;

    public void SetQuickMsg(int _color, string _msg) {
        // _color indexes both colour arrays of the controller, so each needs an entry there.
        typeColor.color = Global.quickMsgController.iconColor[_color];
        msgText.text = _msg;
        msgText.color = Global.quickMsgController.textColor[_color];

        StartCoroutine("Animate");
    }

    public IEnumerator Animate() {
        yield return null;
        anim.SetBool("Play", true);

        yield return new WaitForSeconds(18f);
        anim.SetBool("Play", false);
        yield return new WaitForSeconds(2f);

        Global.quickMsgController.AddToDisabled(this);
        
    }
}
