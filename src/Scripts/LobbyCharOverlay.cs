/*
 * Each frame, pins each UI rect rt[i] on screen 0.4 world units above trans[i].
 */
using UnityEngine;

public class LobbyCharOverlay : MonoBehaviour {
    public RectTransform[] rt;
    public Transform[] trans;

    private void Update() {
        for (int i=0; i<rt.Length; i++) {
            rt[i].position = Camera.main.WorldToScreenPoint(trans[i].position + new Vector3(0,0.4f,0));
        }
    }
}
