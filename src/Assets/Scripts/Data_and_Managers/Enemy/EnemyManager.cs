/*
 * Runs scripted invasions. At game start each one-time enemy profile gets its own coroutine: it
 * waits for its month, mails a threat, waits for the profile's progress to change, sends a
 * follow-up letter and, depending on the response and a dice roll, spawns goblins at random tables
 * or free floor panels. Spawned enemies register back through AddEnemy, which marks an invasion as
 * running until KillEnemy finds nothing left. This class also tracks items under attack and
 * answers closest-enemy lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public GameObject[] enemyObj;
    /// <summary>
    /// Holds the live enemies. AddEnemy and KillEnemy keep the list free of duplicates, and
    /// FindClosestEnemy tolerates destroyed entries.
    /// </summary>
    public List<AI_Enemy> enemyList = new List<AI_Enemy>();
    public List<EnemySpawnSequencer> enemySpawner = new List<EnemySpawnSequencer>();

    public List<Item> underAttackItems = new List<Item>();

    public AudioClip[] enemyTracks;
    public AudioSource enemyTrackSpeaker;
    public bool doneLoading;

    public float lastVoice;

    public AnimationClip goblinAC;

    /// <summary>
    /// Set by each newly added enemy and cleared by KillEnemy once enemyList and enemySpawner are
    /// both empty.
    /// </summary>
    public bool midInvasion;

    void Awake()
    {
        Global.enemyManager = this;

        // Adds an OnDropOff event 40.1 seconds into the goblin clip. Unity calls it on components
        // of the GameObject whose Animator plays that clip.
        AnimationEvent dropEv = new AnimationEvent();
        dropEv.time = 40.1f;
        dropEv.functionName = "OnDropOff";
        goblinAC.AddEvent(dropEv);
    }

    /// <summary>
    /// Only profiles with isOnce get a coroutine. The doneLoading flag is set as soon as the
    /// coroutines are started, not when they finish.
    /// </summary>
    void GameStart()
    {
        foreach(EnemyProfile ep in Global.enemyController.list)
        {
            if (ep.isOnce)
            {
                StartCoroutine(OnceThread(ep));
            }
            
        }
        doneLoading = true;
    }
    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    public IEnumerator RepeatThread()
    {
        yield return null;
    }
    public IEnumerator OnceThread(EnemyProfile _incoming)
    {
        // This wait scales with the calendar: appearTime 3 and a monthDuration of 60 give 180
        // seconds, followed by 40 to 70 more random seconds.
        yield return new WaitForSeconds(_incoming.appearTime * Global.date.monthDuration);
        yield return new WaitForSeconds(Random.Range(40f, 70f));
        // Read once, this value drives every later roll in this run. The mail shows it truncated,
        // so 37.8 appears as 37.
        float baseProb = Global.championController.BaseProbability();

        QuickMsg qs = new QuickMsg();
        qs.colorRef = 0;
        qs.textContent = "You have received a letter of threat from " + _incoming.mailFrom;
        Global.quickMsgController.AddMsg(qs);

        Mail m = new Mail();
        m.type = Mail.Type.Invasion;
        m.fromString = _incoming.mailFrom;
        m.titleString = _incoming.mailTitle[0];
        m.mainString = _incoming.mailContents[0];
        m.dateString = Global.date._exactDate.tipText;
        m.intAmount = (int)baseProb;
        // The mail holds this same profile object, so code holding the mail can change the
        // progress that the loop below waits on.
        m.ep = _incoming;
        // Set before AddMail, so a reply recorded while the mail is being added overrides FirstAsk
        // instead of being overwritten by it.
        _incoming.progress = EnemyProfile.Progress.FirstAsk;

        Global.mailController.AddMail(m);

        yield return new WaitForEndOfFrame();
        float waitTime = 0f;
        // Polls every five seconds, and a month of silence switches to Ignored, which ends the
        // loop. With monthDuration 60 that happens on the twelfth poll; with 62 it takes thirteen
        // polls, 65 seconds, because waitTime grows in steps of five.
        while(_incoming.progress == EnemyProfile.Progress.FirstAsk)
        {
            yield return new WaitForSeconds(5f);
            waitTime += 5f;
            yield return new WaitForEndOfFrame();
            if (waitTime >= Global.date.monthDuration && _incoming.progress == EnemyProfile.Progress.FirstAsk)
            {
                _incoming.progress = EnemyProfile.Progress.Ignored;
            }
        }
        // In this branch the follow-up letter is always followed by a spawn 10 to 20 seconds
        // later.
        if (_incoming.progress == EnemyProfile.Progress.Ignored)
        {
            QuickMsg q = new QuickMsg();
            q.colorRef = 0;
            q.textContent = _incoming.mailFrom + " sent you another letter.";
            Global.quickMsgController.AddMsg(q);
            q.textContent = _incoming.mailFrom;
            Global.quickMsgController.AddMsg(q);

            Mail mi = new Mail();
            mi.type = Mail.Type.Letter;
            mi.fromString = _incoming.mailFrom;
            mi.titleString = _incoming.mailIgnoreTitle_A;
            mi.mainString = _incoming.mailIgnoreContents_A;
            mi.dateString = Global.date._exactDate.tipText;

            Global.mailController.AddMail(mi);
            float rand = Random.Range(10f, 20f);
            yield return new WaitForSeconds(rand);
            StartCoroutine(SpawnEnemy(_incoming));
            
        }
        if(_incoming.progress == EnemyProfile.Progress.Provoked)
        {
            // Random.Range with int bounds returns 0 to 99, and provoking adds 10 to the chance of
            // the A letter. With baseProb 30, values 0 to 40 (41 of 100) send letter A and nothing
            // spawns; the rest send letter B and start a spawn.
            int rand = Random.Range(0, 100);

            if (rand <= baseProb + 10f)
            {
                QuickMsg q = new QuickMsg();
                q.colorRef = 0;
                q.textContent = _incoming.mailFrom + " sent you another letter in response to your provoking rejection.";
                Global.quickMsgController.AddMsg(q);

                Mail mi = new Mail();
                mi.type = Mail.Type.Letter;
                mi.fromString = _incoming.mailFrom;
                mi.titleString = _incoming.mailProvokeTitle_A;
                mi.mainString = _incoming.mailProvokeContents_A;
                mi.dateString = Global.date._exactDate.tipText;

                Global.mailController.AddMail(mi);
                

            }
            else
            {
                QuickMsg q = new QuickMsg();
                q.colorRef = 0;
                q.textContent = _incoming.mailFrom + " sent you another letter in response to your provoking rejection.";
                Global.quickMsgController.AddMsg(q);

                Mail mi = new Mail();
                mi.type = Mail.Type.Letter;
                mi.fromString = _incoming.mailFrom;
                mi.titleString = _incoming.mailProvokeTitle_B;
                mi.mainString = _incoming.mailProvokeContents_B;
                mi.dateString = Global.date._exactDate.tipText;

                Global.mailController.AddMail(mi);
                float rand2 = Random.Range(10f, 20f);
                yield return new WaitForSeconds(rand2);
                StartCoroutine(SpawnEnemy(_incoming));
            }
        }

        if (_incoming.progress == EnemyProfile.Progress.Rejected)
        {
            
            
                QuickMsg qp = new QuickMsg();
                qp.colorRef = 0;
                qp.textContent = "You rejected " + _incoming.mailFrom + "'s threat.";
                Global.quickMsgController.AddMsg(qp);

                // This is the same roll without the bonus. With baseProb 30, 31 of 100 values send
                // letter A with no attack; otherwise letter B is followed by a spawn 10 to 20
                // seconds later.
                int rand = Random.Range(0, 100);

                if (rand <= baseProb)
                {
                    QuickMsg q = new QuickMsg();
                    q.colorRef = 0;
                    q.textContent = _incoming.mailFrom + " sent you another letter in response to your rejection.";
                    Global.quickMsgController.AddMsg(q);

                    Mail mi = new Mail();
                    mi.type = Mail.Type.Letter;
                    mi.fromString = _incoming.mailFrom;
                    mi.titleString = _incoming.mailRejectTitle_A;
                    mi.mainString = _incoming.mailRejectContents_A;
                    mi.dateString = Global.date._exactDate.tipText;

                    Global.mailController.AddMail(mi);


                }
                else
                {
                    QuickMsg q = new QuickMsg();
                    q.colorRef = 0;
                    q.textContent = _incoming.mailFrom + " sent you another letter in response to your rejection.";
                    Global.quickMsgController.AddMsg(q);

                    Mail mi = new Mail();
                    mi.type = Mail.Type.Letter;
                    mi.fromString = _incoming.mailFrom;
                    mi.titleString = _incoming.mailRejectTitle_B;
                    mi.mainString = _incoming.mailRejectContents_B;
                    mi.dateString = Global.date._exactDate.tipText;

                    Global.mailController.AddMail(mi);

                    float rand2 = Random.Range(10f, 20f);
                    yield return new WaitForSeconds(rand2);
                    StartCoroutine(SpawnEnemy(_incoming));
                }
        }
        // Stalling sends the first stall letter after 10 to 15 seconds, then waits a full month
        // plus another 10 to 15 seconds.
        if (_incoming.progress == EnemyProfile.Progress.Stalled)
        {
            
            QuickMsg q = new QuickMsg();
            q.colorRef = 0;
            q.textContent = "You requested time to " + _incoming.mailFrom+ "'s threat.";
            Global.quickMsgController.AddMsg(q);

            float rand = Random.Range(10f, 15f);
            yield return new WaitForSeconds(rand);
            Mail ma = new Mail();
            ma.type = Mail.Type.Letter;
            ma.fromString = _incoming.mailFrom;
            ma.titleString = _incoming.mailStallTitle_A;
            ma.mainString = _incoming.mailStallContents_A;
            ma.dateString = Global.date._exactDate.tipText;
            

            Global.mailController.AddMail(ma);

            yield return new WaitForSeconds(Global.date.monthDuration);

            rand = Random.Range(10f, 15f);
            yield return new WaitForSeconds(rand);
        }
        // In this branch, accepting produces a confirmation message and, 10 to 15 seconds later,
        // the accept letter; no spawn is started here.
        if(_incoming.progress == EnemyProfile.Progress.Accepted)
        {
            
            QuickMsg q = new QuickMsg();
            q.colorRef = 0;
            q.textContent = "You aceepted " + _incoming.mailFrom + "'s demands to pay.";
            Global.quickMsgController.AddMsg(q);

            float rand = Random.Range(10f, 15f);
            yield return new WaitForSeconds(rand);
            Mail ma = new Mail();
            ma.type = Mail.Type.Letter;
            ma.fromString = _incoming.mailFrom;
            ma.titleString = _incoming.mailAcceptTitle_A;
            ma.mainString = _incoming.mailAcceptContents_A;
            ma.dateString = Global.date._exactDate.tipText;

            Global.mailController.AddMail(ma);
        }
        yield return null;
        
    }

    /// <summary>
    /// Only Goblin profiles spawn anything. Each of the profile's number enemies gets its own
    /// position and random facing, with a 1 to 5 second gap after it.
    /// </summary>
    public IEnumerator SpawnEnemy(EnemyProfile _incoming)
    {
        yield return null;
        if(_incoming.enemyType == EnemyController.EnemyType.Goblin)
        {
            for (int i = 0; i < _incoming.number; i++)
            {
                Vector3 temp = Vector3.zero;
                bool found = false;

                // A random table position is used whenever io_tableObj has entries, so floor
                // panels are searched only when it is empty.
                if(Global.deskDirector.io_tableObj.Count> 0)
                {
                    int r = Random.Range(0, Global.deskDirector.io_tableObj.Count);
                    temp = Global.deskDirector.io_tableObj[r].transform.position;
                    found = true;
                }
                int count = 0;
                // Picks random children of gridRoot until one is active, has no room, item or
                // door, and has HasNextTo true. Every 13 picks it yields a frame, so a long search
                // is spread over several frames.
                while (!found)
                {
                    int rand = Random.Range(0, Global.grid.gridRoot.childCount);
                    GridPanel g = Global.grid.gridRoot.GetChild(rand).GetComponent<GridPanel>();
                    if(g.gameObject.activeSelf && g.HasNextTo() && !g.roomed && !g.itemed && !g.doored)
                    {
                        found = true;
                        temp = g.transform.position;
                    }
                    count++;
                    if(count > 12)
                    {
                        count = 0;
                        yield return null;
                    }

                }



                Vector3 randomRot = new Vector3(0, Random.Range(0f, 270f), 0);
                // Because the enum value is the prefab index, enemyObj must be ordered like
                // EnemyType with None at 0. The prefab needs an EnemySpawnSequencer, which is
                // activated one frame after instantiation.
                GameObject spawnHolder = GameObject.Instantiate(enemyObj[(int)_incoming.enemyType], temp, Quaternion.Euler(randomRot));
                yield return null;
                spawnHolder.GetComponent<EnemySpawnSequencer>().Activate();
                yield return new WaitForSeconds(Random.Range(1f, 5f));
            }
        }
        
    }
    /// <summary>
    /// Duplicates are ignored, so Relocating and the move to layer 0, Unity's Default layer, happen
    /// once per item.
    /// </summary>
    public void AddItem(Item _item)
    {
        if (!underAttackItems.Contains(_item))
        {
            underAttackItems.Add(_item);
            _item.Relocating();
            _item.mainMesh.gameObject.layer = 0;
        }
    }
    /// <summary>
    /// Each enemy not yet listed marks an invasion as running and makes the champion manager react.
    /// Repeats are ignored.
    /// </summary>
    public void AddEnemy(AI_Enemy _incoming)
    {
        if (!enemyList.Contains(_incoming))
        {
            midInvasion = true;
            enemyList.Add(_incoming);
            Global.championManager.ReactToInvasion();
        }
        
    }
    /// <summary>
    /// Removing an unknown enemy has no effect on the list. The invasion ends only when no enemies
    /// remain and enemySpawner is also empty.
    /// </summary>
    public void KillEnemy(AI_Enemy _incoming)
    {
        if (enemyList.Contains(_incoming))
        {
            enemyList.Remove(_incoming);
        }

        if(enemyList.Count == 0 && enemySpawner.Count == 0)
        {
            midInvasion = false;
        }
    }
    /// <summary>
    /// Linear search that skips null or destroyed entries. Because minDist starts at 10000, an
    /// enemy 10000 or more units away is never returned, and an empty list returns null.
    /// </summary>
    public AI_Enemy FindClosestEnemy(Vector3 _pos)
    {
        AI_Enemy aiReturn = null;
        float minDist = 10000f;
        for (int i = 0; i < enemyList.Count; i++)
        {
            if(enemyList[i] != null)
            {
                float d = Vector3.Distance(_pos, enemyList[i].transform.position);
                if (d < minDist)
                {
                    aiReturn = enemyList[i];
                    minDist = d;
                }
            }
            
        }
        return aiReturn;
    }
}
