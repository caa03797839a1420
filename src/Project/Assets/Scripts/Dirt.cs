/*
 * Spawns and tracks floor grime (dust, vomit, mess decals) plus the occasional rat, and hands
 * waiting grime to staff as cleaning jobs. GameStart begins timed dust spawning; LoadGameStart
 * first rebuilds saved dust at its saved positions and then starts the same loop. Every finished
 * item passes through AddDirtNormal or AddDirtPriority, which record the grid panel under it,
 * append it to dirts and parent it under dirtRoot. GetCleaningWork takes the chosen item out of
 * dirts and marks it assigned. DirtController.ReturnToDirtList puts it back through
 * AddDirtPriority. Spawned objects are reused from the pool lists when they hold any.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dirt : MonoBehaviour
{
    public GameObject[] dirtObj;
    public GameObject[] vomitObj;
    public GameObject ratObj;
    public GameObject messObj;
    public Transform dirtRoot;
    public Transform ratRoot;
    /// <summary>
    /// Items waiting for a cleaner; an item handed out by GetCleaningWork is removed from here
    /// until it is returned.
    /// </summary>
    public List<GameObject> dirts = new List<GameObject>();
    /// <summary>
    /// Pools are read from the front by the spawn coroutines; nothing in this class adds to them.
    /// </summary>
    public List<GameObject> dirtPool = new List<GameObject>();
    public List<GameObject> vomitPool = new List<GameObject>();
    public List<GameObject> messPool = new List<GameObject>();
    public List<Rat> ratList = new List<Rat>();

    private void Awake()
    {
        // Static handle that DirtController uses to re-list items.
        Global.dirt = this;
    }   

    private void GameStart()
    {
        // Started by name, so the coroutine must keep the name DirtSpawnCo for this call to find
        // it.
        StartCoroutine("DirtSpawnCo");
    }

    private void LoadGameStart()
    {
        StartCoroutine("LoadDirtSpawnCo");
    }

    // Dust Part //
    private void AddDirtNormal(GameObject _d)
    {
        _d.GetComponent<DirtController>().SetNearestGP();
        dirts.Add(_d);
        _d.transform.SetParent(dirtRoot);
    }

    /// <summary>
    /// Same steps as AddDirtNormal; vomit, mess and items returned by DirtController come in here.
    /// </summary>
    public void AddDirtPriority(GameObject _d)
    {
        _d.GetComponent<DirtController>().SetNearestGP();
        dirts.Add(_d);
        _d.transform.SetParent(dirtRoot);
    }

    public IEnumerator LoadDirtSpawnCo()
    {
        yield return null;
        for (int i = 0; i < Global.currentSaveData.dirtArr.Length; i++)
        {
            // The save keeps only a position, so the prefab variant and the yaw are rolled again
            // on load.
            int rand = Random.Range(0, dirtObj.Length);
            Vector3 randRot = new Vector3(0, Random.Range(0f, 360f), 0);
            GameObject d = Instantiate(dirtObj[rand], Loader.ConvertFToV3(Global.currentSaveData.dirtArr[i].dirtPos), Quaternion.Euler(randRot));
            AddDirtNormal(d);
            // Restores one item per frame.
            yield return null;
        }
        yield return null;
        // Normal timed spawning takes over once every saved item exists.
        StartCoroutine("DirtSpawnCo");
    }

    public IEnumerator DirtSpawnCo()
    {
        // First spawn comes at least 15 s in: 5 s here plus a 10–30 s wait in the loop.
        yield return new WaitForSeconds(5f);
        while (true)
        {
            float waitTime = Random.Range(10f, 30f);
            yield return new WaitForSeconds(waitTime);
            // A rat comes only when the roll lands in 25–30 of the 10–30 range, about one cycle in
            // four.
            if (waitTime>25f)
            {
                yield return null;
                GameObject r = Instantiate(ratObj, Vector3.zero, Quaternion.identity, ratRoot);
                ratList.Add(r.GetComponent<Rat>());
                r.GetComponent<Rat>().Deploy();
            }
            // Only used when a new object must be instantiated; a pooled object keeps its own
            // prefab.
            int rand = Random.Range(0, dirtObj.Length);
            yield return null;

            bool notFound = true;
            Vector3 pos = Vector3.zero;            
            // Tries one random grid child per frame until it finds an active panel with roomed
            // false. While no panel qualifies, it keeps trying every frame.
            while (notFound)
            {
                int i = Random.Range(0, Global.currentLevel.gridCount);
                if (!Global.grid.gridRoot.GetChild(i).GetComponent<GridPanel>().roomed && Global.grid.gridRoot.GetChild(i).gameObject.activeSelf)
                {
                    notFound = false;
                    pos = Global.grid.gridRoot.GetChild(i).position;
                }
                yield return null;
            }

            Vector3 randRot = new Vector3(0, Random.Range(0f, 360f), 0);
            GameObject d = null;
            if (dirtPool.Count==0)
            {
                d = Instantiate(dirtObj[rand], pos,Quaternion.Euler(randRot));
            }
            else if (dirtPool.Count>0)
            {
                d = dirtPool[0];
                dirtPool.RemoveAt(0);
                d.transform.position = pos;
                d.transform.rotation = Quaternion.Euler(randRot);
                // A reused item must drop its previous worker, and Fade 1 shows the decal fully
                // again.
                d.GetComponent<DirtController>().assigned = null;
                d.SetActive(true);
                d.GetComponent<ThreeEyedGames.Decal>().Fade = 1f;
            }

            AddDirtNormal(d);
            yield return null;
        }
    }

    /// <summary>
    /// Returns the unassigned item nearest to the worker, or null if there is none. Staff with
    /// haveAreaToCover only see items whose nearestGP is in their coverArea; other staff see all of
    /// dirts. The best distance starts at 10000, so farther items are never chosen. For example,
    /// with free items 3 m and 5 m away, the 3 m one wins. The winner is assigned and removed from
    /// dirts, so a second caller cannot get the same item.
    /// </summary>
    public DirtController GetCleaningWork(AIController _incoming)
    {
        DirtController d = null;

        if (dirts.Count>0)
        {
            if (_incoming.GetComponent<AI_staff>().haveAreaToCover)            
            {
                List < GameObject > cleanList = new List<GameObject>();
                AI_staff m = _incoming.GetComponent<AI_staff>();
                foreach (GameObject g in dirts)
                {
                    if (m.coverArea.Contains(g.GetComponent<DirtController>().nearestGP))
                    {
                        cleanList.Add(g);
                    }
                }
                float dist = 10000f;
                foreach (GameObject g in cleanList)
                {
                    if (g.GetComponent<DirtController>().assigned == null)
                    {
                        float testDist = Vector3.Distance(_incoming.transform.position, g.transform.position);
                        if (testDist < dist)
                        {
                            d = g.GetComponent<DirtController>();
                            dist = testDist;
                        }
                    }
                }             
            }
            else if (!_incoming.GetComponent<AI_staff>().haveAreaToCover)
            {
                  float dist = 10000f;
                  foreach (GameObject g in dirts)
                  {
                      if (g.GetComponent<DirtController>().assigned == null)
                      {
                          float testDist = Vector3.Distance(_incoming.transform.position, g.transform.position);
                          if (testDist < dist)
                          {
                              d = g.GetComponent<DirtController>();
                              dist = testDist;
                          }
                      }
                  }
            }

            // d stays null when dirts held no unassigned item that this worker may take.
            if (d != null)
            {
                d.assigned = _incoming;
                dirts.Remove(d.gameObject);
            }
        }

        return d;      
    }

    // Vomit Part //
    public void AddVomit(Vector3 _pos)
    {
        StartCoroutine("VomitCo", _pos);
    }

    /// <summary>
    /// Drops the position to floor height y = 0 and waits 0.6 s. The decal then grows from scale 0
    /// to 1 at 0.7 per second, about 1.4 s, and holds for 2 s. Only then does it join dirts, so no
    /// cleaner can claim it before it has fully appeared.
    /// </summary>
    public IEnumerator VomitCo(Vector3 _pos)
    {
        int rand = Random.Range(0, vomitObj.Length);
        Vector3 pos = _pos;
        pos.y = 0;
        Vector3 randRot = new Vector3(0, Random.Range(0f, 360f), 0);

        yield return null;
        yield return new WaitForSeconds(0.6f);

        GameObject d = null;
        if (vomitPool.Count==0)
        {
            d = Instantiate(vomitObj[rand], pos, Quaternion.Euler(randRot));
        }
        else if (vomitPool.Count>0)
        {
            d = vomitPool[0];
            vomitPool.RemoveAt(0);
            d.transform.position = pos;
            d.transform.rotation = Quaternion.Euler(randRot);
            d.GetComponent<DirtController>().assigned = null;
            d.SetActive(true);
            d.GetComponent<ThreeEyedGames.Decal>().Fade = 1f;
        }
        


        // Scale is set to zero before the grow loop so a pooled object does not flash at its old
        // size.
        d.transform.localScale = Vector3.zero;

        yield return null;
        for (float i = 0f; i < 1f; i += Time.deltaTime * 0.7f)
        {
            d.transform.localScale = Vector3.one * i;
            yield return null;
        }
        // The loop stops just under 1, so the scale is snapped to exactly one.
        d.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(2f);

        AddDirtPriority(d);
    }

    // Mess Part //
    public void AddMess(Vector3 _pos)
    {
        StartCoroutine("MessCo", _pos);
    }

    /// <summary>
    /// Same timing and pooling as VomitCo, but with the single messObj prefab and no random
    /// variant.
    /// </summary>
    public IEnumerator MessCo(Vector3 _pos)
    {        
        Vector3 pos = _pos;
        pos.y = 0;
        Vector3 randRot = new Vector3(0, Random.Range(0f, 360f), 0);

        yield return null;
        yield return new WaitForSeconds(0.6f);

        GameObject d = null;
        if (messPool.Count == 0)
        {
            d = Instantiate(messObj, pos, Quaternion.Euler(randRot));
        }
        else if (messPool.Count > 0)
        {
            d = messPool[0];
            messPool.RemoveAt(0);
            d.transform.position = pos;
            d.transform.rotation = Quaternion.Euler(randRot);
            d.GetComponent<DirtController>().assigned = null;
            d.SetActive(true);
            d.GetComponent<ThreeEyedGames.Decal>().Fade = 1f;
        }

        d.transform.localScale = Vector3.zero;

        yield return null;
        for (float i = 0f; i < 1f; i += Time.deltaTime * 0.7f)
        {
            d.transform.localScale = Vector3.one * i;
            yield return null;
        }
        d.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(2f);

        AddDirtPriority(d);
    }
}
