/*
 * Runs the end credits and returns to the Lobby scene. It waits 3 s, shows the background, waits
 * 125 s more, then waits until finishedObj has been activated before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class EndCreditController : MonoBehaviour
{
    [Header("[UI] =====================================================")]
    public GameObject background;
    public GameObject finishedObj;
    public List<float> list = new List<float>();

    private void Awake()
    {
        // WaitForSeconds runs on scaled time, so a paused or slowed game would stall the credit
        // timing without this reset.
        Time.timeScale = 1f;
        StartCoroutine(Thread());
    }

    public IEnumerator Thread()
    {
        yield return null;
        yield return new WaitForSeconds(3f);
        background.SetActive(true);
        yield return new WaitForSeconds(125f);        
        // The scene changes only after the 125 s have passed and finishedObj is also active,
        // whichever comes later.
        while (!finishedObj.activeSelf)
        {
            yield return null;
        }
        SceneManager.LoadScene("Lobby");
    }
}
