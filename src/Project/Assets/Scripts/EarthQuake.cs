/*
 * Schedules and runs the level's earthquakes. GameStart or LoadGameStart starts one timer
 * coroutine per Once or Repeat quake; OnceByValue quakes only run through a direct StartEarthQuake
 * call. The Quake coroutine waits until no panel, edit mode or pause is active. It then shakes the
 * camera and either shows protection spheres or damages every active breakable Item, and finally
 * posts a damage message. quakeQueued is set from the moment a quake is queued until it ends, and
 * while it is set StartEarthQuake starts nothing new. QuakeSoundCo fades the rumble in and out,
 * and stopQuakeSound tells it to stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// time is the delay in seconds (the period for Repeat). damageAmount is the base damage per item,
/// and camPower the shake radius. fullBreak sets the size of the item groups used for outright
/// breaking in Quake.
/// </summary>
[System.Serializable]
public class Quake
{
    public enum Type { Once, Repeat, OnceByValue }
    public Type type;
    public float time;
    public float damageAmount;
    public float duration;
    public float camPower;    
    public bool done;
    public int fullBreak;
}

public class EarthQuake : MonoBehaviour
{
    public Transform camTrans;    
    public bool midQuake;
    public bool doneLoading;
    public float quakeSoundVolume = 0.7f;
    public AudioSource speaker;
    /// <summary>
    /// Set for the whole life of a Quake coroutine; blocks StartEarthQuake.
    /// </summary>
    bool quakeQueued;
    bool stopQuakeSound;
    public GameObject protectionSphereObj;
    /// <summary>
    /// pSphere holds spare spheres taken from its end; activeSphere holds those shown in the
    /// current quake.
    /// </summary>
    public List<Scroll_ProtectionSphere> pSphere = new List<Scroll_ProtectionSphere>();
    public List<Scroll_ProtectionSphere> activeSphere = new List<Scroll_ProtectionSphere>();
    /// <summary>
    /// Kept so a new retrieval can stop one still running.
    /// </summary>
    private IEnumerator Retrieve;

    private void Awake()
    {
        Global.earthQuake = this;
    }
    private void GameStart()
    {
        foreach (Quake q in Global.currentLevel.quakes)
        {
            if (q.type == global::Quake.Type.Once)
            {
                StartCoroutine(OnceThread(q));
            }
            if (q.type == global::Quake.Type.Repeat)
            {
                StartCoroutine(RepeatThread(q, q.time));
            }
        }
        doneLoading = true;
    }
    private void LoadGameStart()
    {
        int X = 0;
        float gameTime = Global.date.ReturnCommencedTime();
        foreach (Quake q in Global.currentLevel.quakes)
        {
            // Save flags are matched to quakes by position, so the saved array must follow the
            // level's quake order and hold at least as many entries.
            q.done = Global.currentSaveData.quakeDoneData[X];
            if (q.type==global::Quake.Type.Once && !q.done)
            {
                // Shifts the delay to the time still remaining. For example, 600 s scheduled with
                // 450 s already played leaves 150 s; an overdue quake gets 0 and fires at once.
                // This overwrites the level's Quake object.
                q.time -= gameTime;
                q.time = Mathf.Clamp(q.time, 0, 50000);
                StartCoroutine(OnceThread(q));
            }
            if (q.type==global::Quake.Type.Repeat)
            {
                // Time left in the current period: period 300 with 1000 s played gives 1000 % 300
                // = 100, so the next quake is 200 s away. The clamp keeps it between 20 and 1000 s
                // after loading.
                float resolver = q.time - ((gameTime) % q.time);
                resolver = Mathf.Clamp(resolver, 20, 1000);
                StartCoroutine(RepeatThread(q, resolver));
            }
            X++;            
        }
        doneLoading = true;        
    }

    public IEnumerator OnceThread(Quake _q)
    {
        yield return new WaitForSeconds(_q.time);
        StartEarthQuake(_q);
        yield return null;
    }

    public IEnumerator RepeatThread(Quake _q,float _time)
    {
        yield return new WaitForSeconds(_time);
        StartEarthQuake(_q);
        yield return null;
        // Each occurrence chains a new coroutine that waits a full period.
        StartCoroutine(RepeatThread(_q, _q.time));
    }

    public void StartEarthQuake(Quake _q)
    {
        // done is set even when a quake is already queued and this one is dropped.
        if (_q.type==global::Quake.Type.OnceByValue)
        {
            _q.done = true;
        }
        if (_q.type==global::Quake.Type.Once)
        {
            _q.done = true;
        }
        if (quakeQueued==false)
        {
            StartCoroutine(Quake(_q.damageAmount,_q.camPower,_q.duration,_q.fullBreak));
        }        
    }

    private void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                // Editor-only test key that starts a fixed quake directly, without checking
                // quakeQueued.
                StartCoroutine(Quake(0.3f,0.3f,4f,5));
            }
        }        
    }

    public IEnumerator Quake(float _damage,float _camPower,float _duration,int _fullBreak)
    {
        quakeQueued = true;
        yield return null;
        bool freeToQuake = false;
        while (freeToQuake==false)
        {
            // Rechecks after each frame's rendering until every blocking flag is clear; while the
            // game is paused the quake keeps waiting.
            yield return new WaitForEndOfFrame();
            freeToQuake = true;
            if (Global.panel.somePanelIsOn)
            {
                freeToQuake = false;
            }
            if (Global.panel.itemPlacerPanelOn)
            {
                freeToQuake = false;
            }
            if (Global.midGameReport.isMidReporting)
            {
                freeToQuake = false;
            }
            if (Global.aiQuickPanel.midAreaEdit)
            {
                freeToQuake = false;
            }
            if (Global.panel.blueprintPanelOn)
            {
                freeToQuake = false;
            }
            if (Global.tavern.nameSettingNow)
            {
                freeToQuake = false;
            }
            if (Global.quickPanelController.waitingForV)
            {
                freeToQuake = false;
            }
            if (Global.relocate.isRelocating)
            {
                freeToQuake = false;
            }
            if (Global.controller.t == Controller.TimeScaleMode.Paused)
            {
                freeToQuake = false;
            }
        }
        

        midQuake = true;
        Global.panel.DeactivateFourBar();
        Global.helper.AddPriorityMsg(Global.messageCenter.earthQuakeBefore[Random.Range(0, Global.messageCenter.earthQuakeBefore.Length)]);
        Vector3 defaultPos = camTrans.localPosition;
        bool protectionScrollActive = false;
        // Protection counts only when office group 2 is active with its first option (index 0)
        // selected.
        if (Global.officeController.groups[2].isActive && Global.officeController.groups[2].currentActive == 0)
        {
            protectionScrollActive = true;
        }
        // Items are collected once here, so the same set gets spheres and damage even if items
        // change during the shake.
        GameObject[] _cogs = GameObject.FindGameObjectsWithTag("Item");

        if (protectionScrollActive)
        {
            for (int i = 0; i < _cogs.Length; i++)
            {
                // A failure on one item is logged and the loop moves on to the rest.
                try
                {
                    Item _cog = _cogs[i].GetComponent<Item>();
                    if (_cog.itemState == Item.State.Active)
                    {
                        if (_cog.canBreak)
                        {
                            SpawnProtectionSphereFX(_cog.GetCenterPoint(), _cog.protectionSphereScale);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Earth Quake Error: " + e);
                }                
            }
        }
        

        StartCoroutine("QuakeSoundCo");
        yield return new WaitForSeconds(0.3f);
        // Unscaled time keeps the shake length independent of game speed. The camera jitters
        // within camPower of its start position for _duration seconds.
        for (float i = 0f; i < _duration; i += Time.unscaledDeltaTime)
        {
            Vector3 newPos = defaultPos;
            newPos += Random.insideUnitSphere * _camPower;
            camTrans.localPosition = newPos;
            yield return null;
        }
        Global.helper.AddPriorityMsg(Global.messageCenter.earthQuakeAfter[Random.Range(0, Global.messageCenter.earthQuakeAfter.Length)]);
        // A 2 s tail whose jitter radius falls from 1 to 0, whatever camPower was.
        for (float i=1f;i>0f;i-= Time.unscaledDeltaTime *0.5f)
        {
            Vector3 newPos = defaultPos;
            newPos += Random.insideUnitSphere * i;
            camTrans.localPosition = newPos;
            yield return null;
        }

        int breakFreq = 0;
        bool fullBroken = false;
        float totalDamage = 0f;

        if (protectionScrollActive)
        {
            RetrieveProtectionSphere();
        }

        if (!protectionScrollActive)
        {
            for (int i = 0; i < _cogs.Length; i++)
            {
                try
                {
                    Item _cog = _cogs[i].GetComponent<Item>();
                    if (_cog.itemState == Item.State.Active)
                    {
                        if (_cog.canBreak)
                        {
                            // With damage 0.3, n falls between 0.1 and 0.55.
                            float n = _damage + Random.Range(-0.2f, 0.25f);

                            _cog.Damage(n);
                            if (fullBroken == false)
                            {
                                // Items are handled in groups of _fullBreak. Each item rolls a
                                // 1-in-_fullBreak chance until one hits, and the last item in the
                                // group is forced if none did. Once set, fullBroken stays set
                                // until the group ends, so every later item in that group is
                                // destroyed too. A fullBreak of 1 destroys every item.
                                int r = Random.Range(0, _fullBreak);
                                if (r == 0)
                                {
                                    fullBroken = true;
                                }
                            }
                            if (breakFreq == _fullBreak - 1)
                            {
                                if (fullBroken == false)
                                {
                                    fullBroken = true;
                                }
                            }
                            if (fullBroken)
                            {
                                // Counts the hp left after the first hit, then 10000 damage takes
                                // the item down.
                                totalDamage += _cog.hp;
                                _cog.Damage(10000f);
                            }
                            else if (fullBroken == false)
                            {
                                // A partial hit is reported as n times the item's maximum hp.
                                totalDamage += n * _cog.hpMax;
                            }
                            breakFreq++;
                            if (breakFreq == _fullBreak)
                            {
                                breakFreq = 0;
                                fullBroken = false;
                            }
                        }

                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Earth Quake Error: " + e);
                }                
            }
        }        

        stopQuakeSound = true;
        QuickMsg q = new QuickMsg();
        q.colorRef = 4;
        if (protectionScrollActive)
        {
            q.textContent = "All earthquake damages mitigated by Earthly Protection.";
        }
        else if (protectionScrollActive==false)
        {
            // Falls back to "You" when no tavern name has been set.
            string _tavernName = "You";
            if (!string.IsNullOrEmpty(Global.tavern.tavernName))
            {
                _tavernName = Global.tavern.tavernName;
            }
            q.textContent = _tavernName+ " suffered " + totalDamage.ToString("F0") + " earthquake damage.";
        }
        
        Global.quickMsgController.AddMsg(q);
        camTrans.localPosition = defaultPos;
        midQuake = false;
        Global.panel.ActivateFourBar();
        // Cleared last, so another quake can start only after the camera and bars are restored.
        quakeQueued = false;
    }

    public IEnumerator QuakeSoundCo()
    {
        // Reset here so a stop flag left over from the previous quake does not end this sound
        // early.
        stopQuakeSound = false;
        speaker.volume = 0f;
        speaker.Play();
        // Fades in over 1 s to quakeSoundVolume, holds until Quake sets stopQuakeSound, then fades
        // out over 2 s.
        for (float i=0f;i<1f;i+= Time.unscaledDeltaTime)
        {
            speaker.volume = i* quakeSoundVolume;
            yield return null;
        }
        speaker.volume = quakeSoundVolume;
        while (stopQuakeSound==false)
        {
            yield return null;
        }

        for (float i = 1f; i >= 0f; i -= Time.unscaledDeltaTime * 0.5f)
        {
            speaker.volume = i * quakeSoundVolume;
            yield return null;
        }
        speaker.volume = 0f;
        speaker.Stop();
    }

    /// <summary>
    /// Reuses a pooled sphere when one exists, otherwise instantiates a new one; either way it goes
    /// into activeSphere for later retrieval.
    /// </summary>
    public void SpawnProtectionSphereFX(Vector3 _pos,float _sizeScale)
    {
        if (pSphere.Count==0)
        {
            GameObject _obj = Instantiate(protectionSphereObj, _pos, Quaternion.identity);
            Scroll_ProtectionSphere _s = _obj.GetComponent<Scroll_ProtectionSphere>();
            activeSphere.Add(_s);
            _s.InitializeSphere(_pos, _sizeScale);
        }
        else if (pSphere.Count>0)
        {
            Scroll_ProtectionSphere _s = pSphere[pSphere.Count-1];
            pSphere.RemoveAt(pSphere.Count-1);
            activeSphere.Add(_s);
            _s.InitializeSphere(_pos, _sizeScale);
        }

    }

    public void RetrieveProtectionSphere()
    {
        if (Retrieve!=null)
        {
            StopCoroutine(Retrieve);
        }
        Retrieve = RetrieveCo();
        StartCoroutine(Retrieve);
    }

    public IEnumerator RetrieveCo()
    {
        // Hides one sphere per frame, then empties the active list.
        for (int i=0;i<activeSphere.Count;i++)
        {
            activeSphere[i].HideSphere();            
            yield return null;
        }
        activeSphere.Clear();
    }
}
