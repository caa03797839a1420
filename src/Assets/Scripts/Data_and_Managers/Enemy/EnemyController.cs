/*
 * Registers the scene's enemy settings globally and defines the serializable profile for one
 * scripted threat: sender, timing, enemy type and count, the letters for each response, and how
 * far the exchange has gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// The numeric order matters because EnemyManager uses the enum value as an index into its
    /// enemyObj prefab array, so Goblin selects index 1.
    /// </summary>
    public enum EnemyType
    {
        None,
        Goblin,
        ElementalArcher,
        Assassin
    }
    public bool listDirty;
    public List<EnemyProfile> list = new List<EnemyProfile>();

    void Awake()
    {
        Global.enemyController = this;
    }
}
[System.Serializable]
public class EnemyProfile
{
    public enum Progress
    {
        None,
        FirstAsk,
        Provoked,
        Rejected,
        Stalled,
        Accepted,
        Ignored,
    }
    public EnemyController.EnemyType enemyType;
    public int number;
    public int appearTime;
    public bool appeared;
    public int hp;
    public int attackPower;
    public bool isOnce;
    public string mailFrom;

    /// <summary>
    /// Starts at None and becomes FirstAsk when the threat mail goes out. It is then changed by
    /// whatever handles the reply, or set to Ignored after a month without one.
    /// </summary>
    public Progress progress;

    
    public string mailProvokeContents_A;
    public string mailProvokeTitle_A;

    public string mailProvokeContents_B;
    public string mailProvokeTitle_B;

    public string mailRejectContents_A;
    public string mailRejectTitle_A;

    public string mailRejectContents_B;
    public string mailRejectTitle_B;

    public string mailStallContents_A;
    public string mailStallTitle_A;

    public string mailStallContents_B;
    public string mailStallTitle_B;

    public string mailStallContents_C;
    public string mailStallTitle_C;

    public string mailAcceptContents_A;
    public string mailAcceptTitle_A;

    public string mailIgnoreContents_A;
    public string mailIgnoreTitle_A;

    

    public List<AI_Enemy> enemies = new List<AI_Enemy>();
    /// <summary>
    /// Index 0 of mailContents and of mailTitle forms the first threat mail, so both lists need at
    /// least one entry.
    /// </summary>
    public List<string> mailContents = new List<string>();

    public List<string> mailTitle = new List<string>();
    
}
