/*
 * Editor context-menu tool that instantiates 3000 copies of obj under root, at the origin with no
 * rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextRoundPrompt : MonoBehaviour {
    public Transform root;
    public GameObject obj;

    [ContextMenu("Fill Grid")]
    public void Fill() {

        for (int i = 0; i < 3000; i++) {
            Instantiate(obj, Vector3.zero, Quaternion.identity, root);
        }
    }
}
