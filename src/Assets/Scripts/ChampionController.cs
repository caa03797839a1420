/*
 * ChampionController holds every champion profile for the level and decides when each becomes
 * available. CheckAppear marks a profile as appeared once the game's total month count reaches its
 * appearTime, and BaseProbability gives a chance from 15 to 85 that rises with contracted
 * champions and reputation. ChampionProfile is the serialized record shared by the panel, the
 * manager and the spawned AI, holding base stats, contract state and quest timing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionController : MonoBehaviour
{
    public enum ChampType
    {
        None,
        HolyKnight,
        ElementalArcher,
        Assassin
    }

    /// <summary>
    /// Public flag that nothing in this class reads or sets.
    /// </summary>
    public bool listDirty;

    public List<ChampionProfile> list = new List<ChampionProfile>();

    private void Awake()
    {
        Global.championController = this;
    }

    /// <summary>
    /// Months are counted as _month plus twelve per year: month 3 of year 2 gives 27, so a profile
    /// with appearTime 27 or less appears. It is a one-way switch and is never undone here.
    /// </summary>
    public void CheckAppear(int _month, int _year)
    {
        int totalMonth = _month + _year * 12;
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].appeared && list[i].appearTime <= totalMonth)
            {
                list[i].appeared = true;
            }
        }
    }

    /// <summary>
    /// Starts at 15, adds 15 per contracted champion and up to 20 more as reputation nears
    /// winReputation. Two champions at half the winning reputation give 15 + 30 + 10 = 55. The
    /// clamp keeps it between 15 and 85.
    /// </summary>
    public float BaseProbability()
    {
        float probability = 15f;
        int contractedChamp = 0;
        foreach (ChampionProfile cp in list)
        {
            if (cp.contracted)
            {
                contractedChamp++;
            }
        }

        probability += contractedChamp * 15f;

        // Player reputation
        probability += Global.tavern.reputation / (Global.currentLevel.winReputation * 1f) * 20f;

        probability = Mathf.Clamp(probability, 15f, 85f);
        return probability;
    }
}

[System.Serializable]
public class ChampionProfile
{
    public string champName;
    public enum State
    {
        Alive,
        Dead,
        Released,
        Transition
    }
    public State state;
    public Sprite avatar;
    /// <summary>
    /// Link to the spawned champion; code in this document reads a null value as the champion being
    /// away from the tavern.
    /// </summary>
    public AI_Champion ap;
    /// <summary>
    /// Also indexes ChampionManager.championObj, so that prefab array must follow this enum's
    /// order, None included.
    /// </summary>
    public ChampionController.ChampType champType;
    public int contractFee;
    public int monthDuration;
    public int appearTime;
    public bool contracted;
    public bool appeared;
    public int roomStayer;
    public int maxHp;
    public int maxMp;
    public int attackPoint;
    public int defencePoint;

    public bool onQuest;
    public int questDifficulty;
    /// <summary>
    /// Quest timing in level seconds; remainingQuestTime counts down from questDuration, and
    /// lastCheckTime is when it was last updated.
    /// </summary>
    public float questDuration;
    public float remainingQuestTime;
    public float lastCheckTime;

    /// <summary>
    /// Cast to int to index the skill title and description arrays, so reordering these members
    /// changes which text each skill shows.
    /// </summary>
    public enum Skill
    {
        DoubleDamageToLowerHp,
        DoubleDamageToHigherHp,

        FivePercentCriticalDamage,
        TenPercentCriticalDamage,
        FifteenPercentCriticalDamage,
        TwentyPercentCriticalDamage,

        SelfHealOnce,
        SelfHealMana,
        HealNearbyChampionsWithMana,

        FivePercentEvade,
        TenPercentEvade,
        FifteenPercentEvade,
        TwentyPercentEvade,

        ImmuneToStun,
        ImmuneToPoison,
        ImmuneToFire,
        Survivor,
        Judgement,
        WarDog,
    }

    public List<Skill> champSkills = new List<Skill>();
}
