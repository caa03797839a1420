/*
 * Queues short messages and shows them on a fixed pool of bars. Thread checks every 1.2 real
 * seconds and, when both a queued message and a free bar exist, shows the oldest message on the
 * first free bar. Bars return to the free list when their animation ends, and Sort restacks the
 * shown bars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuickMsgController : MonoBehaviour {

    public Color[] textColor;
    public Color[] iconColor;

    public List<QuickMsgBar> mb = new List<QuickMsgBar>();
    public List<QuickMsgBar> mbDisabled = new List<QuickMsgBar>();

    public Transform posRef;

    public List<QuickMsg> qm = new List<QuickMsg>();

    void Awake() {
        Global.quickMsgController = this;
        StartCoroutine("Thread");
    }

    public void AddMsg(QuickMsg _msg) {
        qm.Add(_msg);
    }

    public IEnumerator Thread() {
        yield return null;

        while (true) {
            yield return new WaitForSecondsRealtime(1.2f);

            yield return new WaitForEndOfFrame();

            if (qm.Count > 0 && mbDisabled.Count > 0) {
                mbDisabled[0].SetQuickMsg(qm[0].colorRef, qm[0].textContent);
                qm.RemoveAt(0);
                QuickMsgBar qmb = mbDisabled[0];
                mbDisabled.RemoveAt(0);
                mb.Add(qmb);
                Sort();
            }
            yield return null;
        }
    }

    public void AddToDisabled(QuickMsgBar _incoming) {
        mb.Remove(_incoming);
        mbDisabled.Add(_incoming);
        Sort();
    }

    void Sort() {
        for (int i = 0; i < mb.Count; i++) {
            // The newest bar sits at posRef and each older one 22 units higher; with three shown
            // bars the oldest is 44 units up.
            mb[(mb.Count-1) - i].GetComponent<RectTransform>().position = posRef.position + new Vector3(0f, i * 22f, 0f);
        }
    }

}

[System.Serializable]
public class QuickMsg {
    public int colorRef;
    public string textContent;
}
