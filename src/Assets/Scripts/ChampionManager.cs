/*
 * Spawns and tracks the champion AIs. HireChamp and ReturnFromQuest both instantiate the prefab
 * for the profile's type at a random spawn point, link it to the profile and walk it to the gate
 * point with the same index. A background loop checks every three seconds for champions away on a
 * quest whose time is up and brings them back. CanChampVoice limits champion voice lines to one
 * every ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChampionManager : MonoBehaviour
{
    public List<AI_Champion> championList = new List<AI_Champion>();

    public GameObject[] championObj;
    public string[] skillTitle;
    public string[] skillDesc;
    public string[] questDifficultyText;
    public float[] questDuration;

    private float lastChampVoice;

    private void Awake()
    {
        Global.championManager = this;
    }

    /// <summary>
    /// The timestamp moves only when the call returns true, so the ten seconds run from the last
    /// allowed voice line, not from the last request.
    /// </summary>
    public bool CanChampVoice()
    {
        bool _can = false;

        if(Time.timeSinceLevelLoad - lastChampVoice > 10)
        {
            _can = true;
            lastChampVoice = Time.timeSinceLevelLoad;
        }
        
        return _can;
    }

    private void Start()
    {
        StartCoroutine("Thread");
    }

    public void HireChamp(ChampionProfile _cp)
    {
        // One random index picks both the spawn point and the gate point, so spawnPoints and
        // gatePoints must line up and gatePoints must be at least as long.
        int randSpawnPoint = Random.Range(0, Global.currentLevel.spawnPoints.Count);
        Transform spawnPoint = Global.currentLevel.spawnPoints[randSpawnPoint];
        GameObject champ = Instantiate(championObj[(int)_cp.champType], spawnPoint.position, spawnPoint.rotation);
        // championList only gains entries here and in ReturnFromQuest; destroyed champions stay as
        // null entries, which ReactToInvasion skips.
        championList.Add(champ.GetComponent<AI_Champion>());
        _cp.contracted = true;
        _cp.ap = champ.GetComponent<AI_Champion>();
        // Stats are copied onto the AI before it enters the tavern.
        _cp.ap.SetChampStat(_cp);
        _cp.ap.EnterTavern(Global.currentLevel.gatePoints[randSpawnPoint]);
    }

    public void ReturnFromQuest(ChampionProfile _cp)
    {
        _cp.onQuest = false;
        int randSpawnPoint = Random.Range(0, Global.currentLevel.spawnPoints.Count);
        Transform spawnPoint = Global.currentLevel.spawnPoints[randSpawnPoint];
        GameObject champ = Instantiate(championObj[(int)_cp.champType], spawnPoint.position, spawnPoint.rotation);
        championList.Add(champ.GetComponent<AI_Champion>());
        _cp.contracted = true;
        _cp.ap = champ.GetComponent<AI_Champion>();
        _cp.ap.SetChampStat(_cp);
        QuickMsg _msg = new QuickMsg();
        _msg.colorRef = 2;
        // The announced location comes from the difficulty saved when the quest started.
        _msg.textContent = "Champion (" + _cp.champName + ") is returning from " + Global.championManager.questDifficultyText[_cp.questDifficulty];
        Global.quickMsgController.AddMsg(_msg);
        _cp.ap.EnterTavern(Global.currentLevel.gatePoints[randSpawnPoint]);
    }

    /// <summary>
    /// Only idle champions that still exist are reset, so champions that are already busy keep
    /// their current task.
    /// </summary>
    public void ReactToInvasion()
    {
        for (int i = 0; i < championList.Count; i++)
        {
            if (championList[i] != null && championList[i].status == AI_Champion.Status.Idle)
            {
                Global.aiReset.Reset(championList[i].ai);
            }
        }
    }

    /// <summary>
    /// Every three seconds, after the frame ends, each profile is checked from last to first.
    /// </summary>
    public IEnumerator Thread()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(3f);
            yield return new WaitForEndOfFrame();
            for (int i = Global.championController.list.Count; i > 0; i--)
            {
                // A champion comes back only if it is contracted, on a quest, has no AI, has a
                // started quest clock and has spent at least the remaining quest time since the
                // last check. Because lastCheckTime must be above zero, a clock that was never
                // started never returns anyone.
                if (Global.championController.list[i - 1].contracted
                    && Global.championController.list[i - 1].onQuest
                    && Global.championController.list[i-1].ap == null
                    && Global.championController.list[i - 1].lastCheckTime > 0
                    && Time.timeSinceLevelLoad - Global.championController.list[i - 1].lastCheckTime >= Global.championController.list[i - 1].remainingQuestTime)
                {
                    ReturnFromQuest(Global.championController.list[i - 1]);
                }
            }
        }
    }
}
