/*
 * Spawns and tracks tavern guests, and pairs some of them for bar fights. StartGuestThread starts
 * three loops: the main spawn loop, the fight matcher and the emergency loop. The spawn loop turns
 * the current level's per-class weights into a shuffled deck of guestObj indices (guestArr) and
 * draws from it on a timer. The fight matcher pairs AIControllers registered through
 * RegisterForFight and is released again through FightEnded. Coupon and discount loops, started
 * and stopped from outside, spawn extra guests of chosen classes that hold a CouponAndDiscounts
 * entry; AddEmergency spawns a burst of one class, and LoadGameThreadCo rebuilds saved guests and
 * baggage instead. Every spawn and load path appends its AIController to guestList, and class
 * indices 0 to 7 mean local guest, wizard, knight, barbarian, bard, mage, rogue and jester across
 * guestArr, guestObj and the coupon tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Guest : MonoBehaviour
{
    /// <summary>
    /// Prefabs indexed by guest class index 0 to 7, in the order CalculateGuestMatrix writes them.
    /// Every spawn path instantiates guestObj[index], stores the same index in AI_guest.guestRef,
    /// and a save's guestType is read back as this index.
    /// </summary>
    [Header("[General Guest] ===============================================================")]
    public GameObject[] guestObj;
    /// <summary>
    /// Spawn deck: each entry is a class index, repeated as many times as the level's weight for
    /// that class. SpawnGuest walks it with nextGuestCounter and reshuffles once the end is
    /// reached.
    /// </summary>
    public int[] guestArr;
    /// <summary>
    /// Recipe indices, each repeated by its weight in the level's recipeProb, laid out the same way
    /// as guestArr.
    /// </summary>
    public int[] recipeArr;
    public AudioClip[] guestSounds;
    /// <summary>
    /// Material pools per class. GetGuestMaterial draws a random index from the pool matching the
    /// guest's AIClass, and LoadGuestMaterial reuses a saved index, so saved colour indices only
    /// point at the same material while each pool keeps its order.
    /// </summary>
    [Header("[Guest Materials] ===============================================================")]
    public Material[] localGuestMat;
    public Material[] wizardMat;
    public Material[] warriorMat;
    public Material[] barbarianMat;
    public Material[] bardMat;
    public Material[] skeletonMat;
    public Material[] mageMat;
    public Material[] rogueMat;
    public Material[] jesterMat;

    /// <summary>
    /// Index of the material last drawn by GetGuestMaterial. Spawners copy it into
    /// AIController.colorRef straight after the draw, which is how the colour gets saved and
    /// restored.
    /// </summary>
    int lastGuestColor;

    /// <summary>
    /// Props parented to a guest's right hand: couponObj for free-use coupons and discountObj for
    /// half-price discounts, used both for new spawns and for loaded guests.
    /// </summary>
    public GameObject couponObj;
    public GameObject discountObj;
    /// <summary>
    /// Handle of the running coupon coroutine, kept so StartCouponThread and EndCouponThread can
    /// stop that exact instance.
    /// </summary>
    IEnumerator CouponSpawn;
    /// <summary>
    /// Set once GenerateCouponSpawnables has filled spawnable, so the Drink coupon builds the list
    /// only on first use.
    /// </summary>
    bool spawnableGenerated;
    /// <summary>
    /// Handle of the running discount coroutine, used like CouponSpawn but by the discount start
    /// and end methods.
    /// </summary>
    IEnumerator DiscountSpawn;

    /// <summary>
    /// This is an empty place holder
    /// </summary>
    public GameObject fightRigTester;
    /// <summary>
    /// This is the prefab that will be spawned
    /// </summary>
    public GameObject fightRigObj;
    /// <summary>
    /// Current Fight Case, if not null, there will not be a new fight
    /// </summary>
    public FightCase currentFightCase;
    public bool fightIsSet;
    /// <summary>
    /// Every guest spawned or loaded by this component. Loops over it skip null entries, because
    /// destroyed Unity objects compare equal to null.
    /// </summary>
    public List<AIController> guestList = new List<AIController>();
    /// <summary>
    /// Starts past the end of any deck up to 10000 entries long, so the first SpawnGuest call
    /// shuffles guestArr before drawing.
    /// </summary>
    public int nextGuestCounter = 10000;
    /// <summary>
    /// guestObj indices eligible for Drink coupon guests: the classes with a non-zero level weight,
    /// except bard and jester.
    /// </summary>
    [Header("[Guest Coupons] ===============================================================")]
    public List<int> spawnable = new List<int>();
    /// <summary>
    /// Guests waiting to be paired. FightMatchThread removes two of them and then clears the rest
    /// each time it starts a match.
    /// </summary>
    [Header("[Guest Fight] ===============================================================")]
    public List<AIController> potentialFighters = new List<AIController>();
    /// <summary>
    /// True while no fight is in progress. It gates both pairing in FightMatchThread and
    /// RegisterForFight, and only FightEnded or a restart of FightMatchThread sets it back to true.
    /// </summary>
    public bool cfcEmpty = true;
    /// <summary>
    /// Read position in fightBoolArr. The initial -1 forces GetFightBool to build a fresh 30-slot
    /// deck on first use.
    /// </summary>
    public int fightCount = -1;
    public bool[] fightBoolArr = new bool[30];

    #region Setup

    private void Awake()
    {
        // Registers this instance as the global guest manager in Awake, before any Start runs, so
        // other components can reach it through Global.guest.
        Global.guest = this;
    }

    /// <summary>
    /// Normalizes the array, gets probabilities from scriptable object and generates an array that has equal number of items to probabilities arrays
    /// For ex: 30, 70, 10 becomes a 100 item long array with indexes that represent the probabilities in sequence
    /// </summary>
    private void CalculateGuestMatrix()
    {
        /* Generate Main Guest Array */
        //Sums the total array lenght
        int guestArrSum = 0;      
        // Each weight is a count of slots, so the deck length is the sum of the eight weights.
        // Skeleton has no weight here and is never drawn from this deck.
        guestArrSum += Global.currentLevel.probLocalGuest;
        guestArrSum += Global.currentLevel.probWizard;
        guestArrSum += Global.currentLevel.probKnight;
        guestArrSum += Global.currentLevel.probBarbarian;
        guestArrSum += Global.currentLevel.probBard;
        guestArrSum += Global.currentLevel.probMage;
        guestArrSum += Global.currentLevel.probRogue;
        guestArrSum += Global.currentLevel.probJester;
        guestArr = new int[guestArrSum];
        //Sets start and end
        int start = 0;
        // Runs are laid back to back. With local 3, wizard 2, knight 1 and the rest 0, slots 0-2
        // hold 0, slots 3-4 hold 1 and slot 5 holds 2. A zero weight makes an empty loop, and that
        // class never appears.
        int end = Global.currentLevel.probLocalGuest;

        for (int i = start; i < end; i++)
        {
            guestArr[i] = 0;
        }

        start = end;
        end = Global.currentLevel.probWizard + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 1;
        }

        start = end;
        end = Global.currentLevel.probKnight + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 2;
        }

        start = end;
        end = Global.currentLevel.probBarbarian + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 3;
        }

        start = end;
        end = Global.currentLevel.probBard + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 4;
        }

        start = end;
        end = Global.currentLevel.probMage + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 5;
        }

        start = end;
        end = Global.currentLevel.probRogue + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 6;
        }

        start = end;
        end = Global.currentLevel.probJester + start;
        for (int i = start; i < end; i++)
        {
            guestArr[i] = 7;
        }

        /* Generate Recipe Array */
        int recipeArrSum = 0;
        // Recipes use the same slot layout: recipeProb {2, 1} gives recipeArr {0, 0, 1}, so a
        // uniform pick from it chooses recipe 0 two times in three.
        for (int i = 0; i < Global.currentLevel.recipeProb.Length; i++)
        {
            recipeArrSum += Global.currentLevel.recipeProb[i];
        }
        recipeArr = new int[recipeArrSum];
        start = 0;
        end = 0;

        for (int i = 0; i < Global.currentLevel.recipeProb.Length; i++)
        {
            start = end;
            end = Global.currentLevel.recipeProb[i] + start;
            for (int j = start; j < end; j++)
            {
                recipeArr[j] = i;
            }
        }
    }
    /// <summary>
    /// Saturation level is determined at AIController,
    /// If saturation level is changed manually make sure this gets called after that
    /// </summary>
    public void ApplyGIToAll()
    {
        // Pushes the current level to each listed guest through its own ReflectGILevel. Guests are
        // not removed from guestList here, hence the null check.
        for (int i = 0; i < guestList.Count; i++)
        {
            if (guestList[i] != null)
            {
                guestList[i].ReflectGILevel();
            }
        }
    }
    /// <summary>
    /// Returns a random material to be used
    /// </summary>
    /// <param name="_class">Guest Class</param>
    /// <returns></returns>
    public Material GetGuestMaterial(AI_guest.AIClass _class)
    {
        // Tests each class in turn. For a class with no pool listed here, the method returns null
        // and leaves lastGuestColor unchanged, so a colorRef copied afterwards would still hold
        // the previous guest's index.
        Material mat = null;
        if (_class == AI_guest.AIClass.localGuest)
        {
            // Int Random.Range excludes its maximum, so rand runs from 0 to Length-1 of the pool.
            // It is kept in lastGuestColor for the caller to store.
            int rand = UnityEngine.Random.Range(0, localGuestMat.Length);
            lastGuestColor = rand;
            mat = localGuestMat[rand];
        }
        if (_class == AI_guest.AIClass.wizard)
        {
            int rand = UnityEngine.Random.Range(0, wizardMat.Length);
            lastGuestColor = rand;
            mat = wizardMat[rand];
        }
        if (_class == AI_guest.AIClass.mage)
        {
            int rand = UnityEngine.Random.Range(0, mageMat.Length);
            lastGuestColor = rand;
            mat = mageMat[rand];
        }
        if (_class == AI_guest.AIClass.warrior)
        {
            int rand = UnityEngine.Random.Range(0, warriorMat.Length);
            lastGuestColor = rand;
            mat = warriorMat[rand];
        }
        if (_class == AI_guest.AIClass.barbarian)
        {
            int rand = UnityEngine.Random.Range(0, barbarianMat.Length);
            lastGuestColor = rand;
            mat = barbarianMat[rand];
        }
        if (_class == AI_guest.AIClass.bard)
        {
            int rand = UnityEngine.Random.Range(0, bardMat.Length);
            lastGuestColor = rand;
            mat = bardMat[rand];
        }
        if (_class == AI_guest.AIClass.rogue)
        {
            int rand = UnityEngine.Random.Range(0, rogueMat.Length);
            lastGuestColor = rand;
            mat = rogueMat[rand];
        }
        if (_class == AI_guest.AIClass.skeleton)
        {
            int rand = UnityEngine.Random.Range(0, skeletonMat.Length);
            lastGuestColor = rand;
            mat = skeletonMat[rand];
        }
        if (_class == AI_guest.AIClass.jester)
        {
            int rand = UnityEngine.Random.Range(0, jesterMat.Length);
            lastGuestColor = rand;
            mat = jesterMat[rand];
        }

        return mat;
    }
    /// <summary>
    /// This method loads a given material directly
    /// </summary>
    /// <param name="_class">Guest Class</param>
    /// <param name="rand">Material to be loaded</param>
    /// <returns></returns>
    public Material LoadGuestMaterial(AI_guest.AIClass _class, int rand)
    {
        // Unlike GetGuestMaterial, this leaves lastGuestColor alone, and the caller sets colorRef
        // from the saved value itself. An index past the end of the pool throws, so the saved
        // index must fit the current pool.
        Material mat = null;

        if (_class == AI_guest.AIClass.localGuest)
        {
            mat = localGuestMat[rand];
        }
        if (_class == AI_guest.AIClass.wizard)
        {
            mat = wizardMat[rand];
        }
        if (_class == AI_guest.AIClass.mage)
        {
            mat = mageMat[rand];
        }
        if (_class == AI_guest.AIClass.warrior)
        {
            mat = warriorMat[rand];
        }
        if (_class == AI_guest.AIClass.barbarian)
        {
            mat = barbarianMat[rand];
        }
        if (_class == AI_guest.AIClass.bard)
        {
            mat = bardMat[rand];
        }
        if (_class == AI_guest.AIClass.rogue)
        {
            mat = rogueMat[rand];
        }
        if (_class == AI_guest.AIClass.skeleton)
        {
            mat = skeletonMat[rand];
        }
        if (_class == AI_guest.AIClass.jester)
        {
            mat = jesterMat[rand];
        }

        return mat;
    }
    /// <summary>
    /// This coroutine is spawning guests at Load Game, it reads saved data but there is no SpawnGuest load overload for now
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadGameThreadCo()
    {
        // Yields one frame, then rebuilds in this fixed order: baggage lists, then each guest with
        // its baggage assignment, then PopulateBaggageFromLoad, and finally a Decide message for
        // every guest.
        yield return null;
        // Saved baggage entries are copied field by field into new BaggageClass objects and
        // appended before any guest is created, so they already exist when AssignBaggageFromLoad
        // runs for each guest.
        for (int i = 0; i < Global.currentSaveData.activeBaggage.Length; i++)
        {
            BaggageClass bc = new BaggageClass();
            bc.state = Global.currentSaveData.activeBaggage[i].state;
            bc.type = Global.currentSaveData.activeBaggage[i].type;
            bc.index = Global.currentSaveData.activeBaggage[i].index;
            Global.baggageController.activeBaggage.Add(bc);
        }

        for (int i = 0; i < Global.currentSaveData.storedBaggage.Length; i++)
        {
            BaggageClass bc = new BaggageClass();
            bc.state = Global.currentSaveData.storedBaggage[i].state;
            bc.type = Global.currentSaveData.storedBaggage[i].type;
            bc.index = Global.currentSaveData.storedBaggage[i].index;
            Global.baggageController.storedBaggage.Add(bc);
        }

        int threadSaferCounter = 0;
        for (int i = 0; i < Global.currentSaveData.guestArr.Length; i++)
        {
            GuestData temp = Global.currentSaveData.guestArr[i];
            // guestType is the guestObj index that was stored at spawn time. Position and rotation
            // come back through Loader.ConvertFToV3 and Loader.ConvertFToQ.
            GameObject temp2 = Instantiate(guestObj[temp.guestType], Loader.ConvertFToV3(temp.guestPos), Loader.ConvertFToQ(temp.guestRot));
            AI_guest temp3 = temp2.GetComponent<AI_guest>();
            temp3.guestRef = temp.guestType;
            // Restores the exact saved material by index and writes the same index back into
            // colorRef, so the next save stores it again.
            temp3.r.sharedMaterial = LoadGuestMaterial(temp3.aiClass, temp.guestColor);
            temp2.GetComponent<AIController>().colorRef = temp.guestColor;
            // The numeric suffix is drawn anew, so a loaded guest's object name differs from the
            // name it had before saving.
            temp2.name = guestObj[temp.guestType].name + "_" + UnityEngine.Random.Range(10000, 99999).ToString();
            // Loaded guests are counted as visitors again, the same way new spawns are.
            Global.statistics.visitors++;

            AIController current = temp2.GetComponent<AIController>();
            current.happiness = temp.happiness;
            current.tiredness = temp.tiredness;
            current.bladder = temp.bladder;
            current.patience = temp.patience;
            current.wantsRoom = temp.wantsRoom;
            current.wantsSharedRoom = temp.wantsSharedRoom;
            current.wantsDrink = temp.wantsDrink;
            current.wantsFood = temp.wantsFood;
            current.wantsStudy = temp.wantsStudy;
            current.wantsSpa = temp.wantsSpa;
            current.wantsWorkout = temp.wantsWorkout;
            current.bookedRoom = temp.bookedRoom;
            current.wantsBuy = temp.wantsBuy;
            current.wantsSell = temp.wantsSell;
            current.wantsGamble = temp.wantsGamble;
            current.wantsFight = temp.wantsFight;
            current.wantsRange = temp.wantsRange;
            current.totalGoldSpent = temp.totalGoldSpent;

            // Saved history entries are appended to whatever the prefab's history list already
            // holds.
            for (int j = 0; j < temp.history.Length; j++)
            {
                current.history.Add(temp.history[j]);
            }
            
            // Only bards carry contract state, split between AI_Maestro and AI_guest, and both
            // parts are restored only for that class.
            if (temp2.GetComponent<AI_guest>().aiClass == AI_guest.AIClass.bard)
            {
                AI_Maestro temp4 = temp2.GetComponent<AI_Maestro>();
                temp4.mName = temp.mName;
                temp4.contract = temp.mContractLength;
                temp4.remaining = temp.mRemaining;
                temp4.expenseAmount = temp.mExpense;
                temp4.contractMonth = temp.mContractMonth;
                temp4.contractCommenceTime = temp.mCommence;
                temp4.contractAmount = temp.mContract;
                temp4.contracted = temp.mContracted;
                temp3.canBeContracted = temp.canBeContracted;
                temp3.maestroBeginTime = temp.maestroBeginTime;
                temp3.maestroDuration = temp.maestroDuration;
            }
            // The coupon and discount state is restored first; the flags checked below then decide
            // which hand prop the guest carries again.
            current.cad = temp.cad;

            if (current.cad.freeDrink || current.cad.freeGym || current.cad.freeStudy || current.cad.freeRange || current.cad.freeSpa)
            {
                current.couponInHand = Instantiate(couponObj, current.rHandRef.position, current.rHandRef.rotation, current.rHandRef);
            }
            if (current.cad.discountHalfPrice)
            {
                current.couponInHand = Instantiate(discountObj, current.rHandRef.position, current.rHandRef.rotation, current.rHandRef);
            }

            guestList.Add(current);
            // Passes the position i in the save array, so the baggage assignment depends on guests
            // being loaded in their saved order.
            Global.baggageController.AssignBaggageFromLoad(current, i);
            // After every 10 guests the coroutine yields a frame to spread the instantiation out.
            // For example, 25 saved guests are created over three frames: 10, 10, then 5.
            threadSaferCounter++;
            if (threadSaferCounter >= 10)
            {
                yield return null;
                threadSaferCounter = 0;
            }
        }
        // Called once, after every saved guest exists. One more frame then passes before any guest
        // starts acting.
        Global.baggageController.PopulateBaggageFromLoad();
        yield return null;
        // Every guest in guestList, including any that were present before loading, gets Decide,
        // one per frame, which staggers their first decisions.
        for (int i = 0; i < guestList.Count; i++)
        {
            guestList[i].SendMessage("Decide");
            yield return null;
        }
    }
    public void StartGuestThread()
    {
        // Starts the spawn loop, the fight matcher and the emergency loop on the EmergencyControl
        // component of the same GameObject. Each call starts new copies of all three.
        StartCoroutine(StartGuestThreadCo());
        StartCoroutine(FightMatchThread());
        GetComponent<EmergencyControl>().StartEmergencyThread();
    }
    /// <summary>
    /// Everytime this is called Array order is get randomized
    /// </summary>
    void GenerateRandomGuestSpawnOrder()
    {
        // Swaps each position with a random one across the whole array. The class indices only
        // change order, so every pass still holds each class exactly as many times as its level
        // weight.
        Debug.Log("Shuffling Guest Array");
        for (int i = 0; i < guestArr.Length; i++)
        {
            int random = UnityEngine.Random.Range(0, guestArr.Length);
            int temp = guestArr[random];
            guestArr[random] = guestArr[i];
            guestArr[i] = temp;
        }
        // Rewinds the draw position so SpawnGuest starts again at the first shuffled slot.
        nextGuestCounter = 0;
    }
    /// <summary>
    /// use _isNormal for normal spawn until respawn code has been implemented
    /// </summary>
    /// <param name="_isNormal"></param>
    public void SpawnGuest(bool _isNormal, Transform _pos, out GameObject _guest)
    {
        #region RANDOM GUEST SELECTION
        // Deck-style draw. With weights local 3 and wizard 2 (length 5), each pass of 5 draws
        // between shuffles yields exactly 3 local guests and 2 wizards, in random order.
        if (nextGuestCounter >= guestArr.Length)
        {
            GenerateRandomGuestSpawnOrder();
        }
        int random = guestArr[nextGuestCounter];
        nextGuestCounter++;
        #endregion

        #region GUEST SPAWN
        GameObject temp = null;
        int gateIndex = 0;
        // Normal spawns use a random level spawn point. gateIndex is reused for gatePoints at the
        // end, so spawnPoints and gatePoints are read as parallel lists.
        if (_isNormal)
        {
            gateIndex = UnityEngine.Random.Range(0, Global.currentLevel.spawnPoints.Count);
            temp = Instantiate(guestObj[random], Global.currentLevel.spawnPoints[gateIndex].position, Global.currentLevel.spawnPoints[gateIndex].rotation);
        }
        else if (!_isNormal)
        {
            // _pos is read only on this path. Normal spawns ignore it, which is why
            // StartGuestThreadCo can pass null.
            temp = Instantiate(guestObj[random], _pos.position, _pos.rotation);
        }
        _guest = temp;
        AI_guest temp2 = temp.GetComponent<AI_guest>();
        temp2.guestRef = random;
        // GetGuestMaterial sets lastGuestColor as a side effect, so colorRef must be copied right
        // after this call and before any other material pick.
        temp2.r.sharedMaterial = GetGuestMaterial(temp.GetComponent<AI_guest>().aiClass);
        AIController temp3 = temp.GetComponent<AIController>();
        temp3.colorRef = lastGuestColor;
        temp.name = guestObj[random].name + "_" + UnityEngine.Random.Range(10000, 99999).ToString();
        Global.statistics.visitors++;
        #endregion

        bool[] tempArr = null;
        int fightRoll = UnityEngine.Random.Range(0, 100);
        if (fightRoll <= Global.currentLevel.barFight)
        {
            temp.GetComponent<AIController>().wantsFight = true;
        }

        // Picks the level's attribute bools for the guest's class. Entries 0 to 9 map to the wants
        // assigned below, so each class array needs at least ten entries.
        if (temp2.aiClass == AI_guest.AIClass.localGuest)
        {
            tempArr = Global.currentLevel.attLocalGuests;
        }
        if (temp2.aiClass == AI_guest.AIClass.wizard)
        {
            tempArr = Global.currentLevel.attWizards;
        }
        if (temp2.aiClass == AI_guest.AIClass.warrior)
        {
            tempArr = Global.currentLevel.attKnights;
        }
        if (temp2.aiClass == AI_guest.AIClass.barbarian)
        {
            tempArr = Global.currentLevel.attBarbarians;
        }
        if (temp2.aiClass == AI_guest.AIClass.bard)
        {
            tempArr = Global.currentLevel.attBards;
        }
        if (temp2.aiClass == AI_guest.AIClass.mage)
        {
            tempArr = Global.currentLevel.attMages;
        }
        if (temp2.aiClass == AI_guest.AIClass.rogue)
        {
            tempArr = Global.currentLevel.attRogues;
        }
        if (temp2.aiClass == AI_guest.AIClass.jester)
        {
            tempArr = Global.currentLevel.attJester;
        }

        temp3.wantsRoom = tempArr[0];
        temp3.wantsDrink = tempArr[1];
        temp3.wantsFood = tempArr[2];
        temp3.wantsStudy = tempArr[3];
        temp3.wantsSpa = tempArr[4];
        temp3.wantsWorkout = tempArr[5];
        temp3.wantsBuy = tempArr[6];
        temp3.wantsSell = tempArr[7];
        temp3.wantsGamble = tempArr[8];
        temp3.wantsRange = tempArr[9];
        // wantsFight is taken from the shared 30-slot fight deck and replaces any value set
        // earlier in this method.
        temp3.wantsFight = GetFightBool();

        #region RANDOMNESS ON WANTS
        // A want enabled by the class attributes survives only if a roll in 0..100 is at most the
        // level's percentage. With spaProbability 40, a roll of 55 clears wantsSpa and a roll of
        // 30 keeps it. Room, drink, food and sell wants are not rolled and keep their attribute
        // value.
        if (temp3.wantsSpa)
        {
            float wantToSpaRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToSpaRNG > Global.currentLevel.spaProbability)
            {
                temp3.wantsSpa = false;
            }
        }

        if (temp3.wantsStudy)
        {
            float wantToStudyRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToStudyRNG > Global.currentLevel.studyProbability)
            {
                temp3.wantsStudy = false;
            }
        }

        if (temp3.wantsWorkout)
        {
            float wantToWorkoutRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToWorkoutRNG > Global.currentLevel.gymProbability)
            {
                temp3.wantsWorkout = false;
            }
        }

        if (temp3.wantsRange)
        {
            float wantsToRange = UnityEngine.Random.Range(0f, 100);
            if (wantsToRange > Global.currentLevel.rangeProbability)
            {
                temp3.wantsRange = false;
            }
        }

        if (temp3.wantsBuy)
        {
            float wantToShoplRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToShoplRNG > Global.currentLevel.shopProbability)
            {
                temp3.wantsBuy = false;
            }
        }

        if (temp3.wantsGamble)
        {
            float wantToGambleRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToGambleRNG > Global.currentLevel.gambleProbability)
            {
                temp3.wantsGamble = false;
            }
        }

        #endregion

        #region BAGGAGE SPAWN
        // Baggage settings for the guest's class are read from the current level.
        Baggage bagLevel = null;
        if (temp2.aiClass == AI_guest.AIClass.localGuest)
        {
            bagLevel = Global.currentLevel.bagLocalGuest;
        }
        if (temp2.aiClass == AI_guest.AIClass.wizard)
        {
            bagLevel = Global.currentLevel.bagWizard;
        }
        if (temp2.aiClass == AI_guest.AIClass.warrior)
        {
            bagLevel = Global.currentLevel.bagKnight;
        }
        if (temp2.aiClass == AI_guest.AIClass.barbarian)
        {
            bagLevel = Global.currentLevel.bagBarbarian;
        }
        if (temp2.aiClass == AI_guest.AIClass.bard)
        {
            bagLevel = Global.currentLevel.bagBard;
        }
        if (temp2.aiClass == AI_guest.AIClass.mage)
        {
            bagLevel = Global.currentLevel.bagMage;
        }
        if (temp2.aiClass == AI_guest.AIClass.rogue)
        {
            bagLevel = Global.currentLevel.bagRogue;
        }
        if (temp2.aiClass == AI_guest.AIClass.jester)
        {
            bagLevel = Global.currentLevel.bagJester;
        }

        if (bagLevel.bagToSpawn != BaggageController.bType.None)
        {
            // Dates are compared as total months: year 2, month 3 gives 27, so a spawningMonth of
            // 24 passes and one of 30 does not.
            int nowInMonths = Global.date.month + (Global.date.year * 12);
            if (nowInMonths >= bagLevel.spawningMonth)
            {
                // Unlike the want rolls, spawnProbability is a fraction from 0 to 1. A value of
                // 0.25 gives baggage to about a quarter of eligible guests.
                float spawningRNG = UnityEngine.Random.Range(0.0f, 1.0f);
                if (spawningRNG <= bagLevel.spawnProbability)
                {
                    temp2.SpawnBaggage(bagLevel.bagToSpawn, false);
                }
            }
        }
        #endregion

        // Normal guests walk in through the gate matching their spawn point; the others walk
        // through from _pos.
        if (_isNormal)
        {
            temp2.EnterTavern(Global.currentLevel.gatePoints[gateIndex]);
        }
        else
        {
            temp2.WalkThrough();
        }
        // The guest is registered last, after its wants and baggage are set.
        guestList.Add(temp.GetComponent<AIController>());
    }

    public IEnumerator FightMatchThread()
    {
        // Resets the gate, then loops forever. Each cycle waits for end of frame, tries one match
        // if no fight is active, and sleeps 2 seconds. With fewer than two candidates it also
        // sleeps 1.5 seconds first, so an idle check repeats about every 3.5 seconds.
        cfcEmpty = true;
        yield return null;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (cfcEmpty)
            {
                if (potentialFighters.Count > 1)
                {
                    FightCase temp = new FightCase();
                    // The first pick is removed before the second is drawn from the shorter list,
                    // so the two fighters are always different list entries.
                    int firstFighter = UnityEngine.Random.Range(0, potentialFighters.Count);
                    temp.fighterOne = potentialFighters[firstFighter];
                    temp.oneF = temp.fighterOne.GetComponent<AI_Fight>();
                    potentialFighters.RemoveAt(firstFighter);

                    int secondFighter = UnityEngine.Random.Range(0, potentialFighters.Count);
                    temp.fighterTwo = potentialFighters[secondFighter];
                    temp.twoF = temp.fighterTwo.GetComponent<AI_Fight>();
                    potentialFighters.RemoveAt(secondFighter);

                    yield return new WaitForEndOfFrame();
                    // Everyone else left in potentialFighters is told there is no fight and the
                    // list is emptied. Each match therefore uses up the whole pool, and other
                    // guests must register again.
                    NotifyOthersThatThereIsNoFight();
                    yield return null;

                    // The search centres on the point halfway between the two fighters, flattened
                    // to ground height y = 0.
                    Vector3 midPoint = (temp.fighterOne.transform.position + temp.fighterTwo.transform.position) / 2f;
                    midPoint.y = 0;
                    bool found = false;
                    // One random yaw from 0 to 350 degrees is shared by the tester placement and
                    // the spawned rig.
                    Vector3 rotation = new Vector3(0, UnityEngine.Random.Range(0f, 350f), 0f);

                    // Makes up to 12 attempts. The first candidate reported as found becomes
                    // fightPos and ends the loop.
                    for (int i = 0; i < 12; i++)
                    {
                        Vector3 newDestination = FindRandomDestinationRadius(out found, midPoint);
                        if (found)
                        {
                            bool isGridFree = true;
                            // fightRigTester is moved to the candidate with the chosen rotation
                            // before the candidate is accepted.
                            fightRigTester.transform.position = newDestination;
                            fightRigTester.transform.rotation = Quaternion.Euler(rotation);
                            found = isGridFree;
                        }
                        if (found)
                        {
                            temp.fightPos = newDestination;
                            break;
                        }
                    }
                    // If no spot was found, both fighters are released, and cfcEmpty stays true so
                    // the next cycle can pair other guests.
                    if (found == false)
                    {
                        Debug.Log("Tried to find a place for a fight, but could not find a good place");
                        temp.oneF.NotifyNoFight();
                        temp.twoF.NotifyNoFight();
                    }
                    else if (found)
                    {
                        GameObject tempRig = Instantiate(fightRigObj, temp.fightPos, Quaternion.Euler(rotation));
                        // Frames are yielded after instantiation, before the FightRig component is
                        // read and the case is published.
                        yield return null;
                        temp.fightRig = tempRig.GetComponent<FightRig>();
                        yield return null;
                        // Closing the gate here blocks RegisterForFight and any further pairing
                        // until FightEnded receives this same case.
                        cfcEmpty = false;
                        currentFightCase = temp;
                        // The bool tells each fighter whether it is fighter one of the case.
                        temp.oneF.NotifyFight(temp, true);
                        temp.twoF.NotifyFight(temp, false);
                        // Waits frame by frame, with no time limit, until both arrival flags on
                        // the shared FightCase are set.
                        while(temp.fighterOneArrived == false || temp.fighterTwoArrived == false)
                        {
                            yield return null;
                        }
                        // Each fighter must stand less than 1 unit from its rig position. A
                        // distance of 0.8 passes and 1.0 fails, and either failure cancels the
                        // fight for both.
                        bool canCommence = true;
                        float dist1 = Vector3.Distance(temp.oneF.transform.position, temp.fightRig.fightPosOne.position);
                        if ( dist1 >= 1f)
                        {
                            canCommence = false;
                        }
                        float dist2 = Vector3.Distance(temp.twoF.transform.position, temp.fightRig.fightPosTwo.position);
                        if (dist2 >= 1f)
                        {
                            canCommence = false;
                        }

                        if (canCommence)
                        {
                            temp.oneF.StartCoroutine(temp.oneF.FightCo());
                            temp.twoF.StartCoroutine(temp.twoF.FightCo());
                        }
                        else if (!canCommence)
                        {
                            // On this cancel path cfcEmpty stays false and currentFightCase stays
                            // set, until FightEnded is called with this case.
                            temp.oneF.NotifyNoFight();
                            temp.twoF.NotifyNoFight();
                        }
                    }
                }
                else if (potentialFighters.Count <= 1)
                {
                    yield return new WaitForSeconds(1.5f);
                }
            }
            yield return new WaitForSeconds(2f);
        }
    }

    void NotifyOthersThatThereIsNoFight()
    {
        // Releases every remaining candidate except null entries, then empties the list.
        for (int i = 0; i < potentialFighters.Count; i++)
        {
            if (potentialFighters[i] != null)
            {
                potentialFighters[i].GetComponent<AI_Fight>().NotifyNoFight();
            }
        }
        potentialFighters.Clear();
    }

    /// <summary>
    /// Guest Thread
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartGuestThreadCo()
    {
        // Builds the spawn deck from the current level before the first draw, so
        // Global.currentLevel must be set before this coroutine starts.
        CalculateGuestMatrix();
        // Starts the portal controller's coroutine by name, on that controller.
        Global.portalController.StartCoroutine("Thread");
        while (true)
        {
            GameObject _guest = null;
            SpawnGuest(true, null, out _guest);
            // The delay is a float range scaled by the difficulty's guest rate. For example, min
            // 4, max 8 and rate 0.5 give 2 to 4 seconds between spawns.
            float nextSpawnTime = UnityEngine.Random.Range(Global.currentLevel.minSpawn, Global.currentLevel.maxSpawn) * Global.difficulty.guestRate[Global.currentDifficulty];
            yield return new WaitForSeconds(nextSpawnTime);

            // While guestAtTavern is at or above the level's critical count, each spawn is
            // followed by an extra 80-second pause on top of the usual delay.
            if (Global.feedback.guestAtTavern >= Global.currentLevel.guestCritical)
            {
                yield return new WaitForSeconds(80f);
            }
            yield return null;
        }
    }

    #endregion
    #region IncomingGuest
    public void AddEmergency(Emergency _incoming)
    {
        // Started by method name with a single argument. Each call runs its own burst in parallel
        // with any others.
        StartCoroutine("EmergencyCo", _incoming);
    }

    public IEnumerator EmergencyCo(Emergency _incoming)
    {
        yield return null;
        // Arrival is delayed by 8 to 15 seconds, after which currentNum guests enter 0.05 to 0.15
        // seconds apart.
        float waitRand = Random.Range(8f, 15f);
        yield return new WaitForSeconds(waitRand);
        for (int i = 0; i < _incoming.currentNum; i++)
        {
            // One random spawn point per guest. The same index picks its gate, so spawnPoints and
            // gatePoints are again treated as parallel.
            int rndSpawn = Random.Range(0, Global.currentLevel.spawnPoints.Count);
            // Maps the class to a guestObj index in the deck order. Any class not matched below,
            // jester included, stays at 0.
            int rndGuest = 0;
            if (_incoming.aiClass == AI_guest.AIClass.localGuest)
            {
                rndGuest = 0;
            }
            if (_incoming.aiClass == AI_guest.AIClass.wizard)
            {
                rndGuest = 1;
            }
            if (_incoming.aiClass == AI_guest.AIClass.warrior)
            {
                rndGuest = 2;
            }
            if (_incoming.aiClass == AI_guest.AIClass.barbarian)
            {
                rndGuest = 3;
            }
            if (_incoming.aiClass == AI_guest.AIClass.bard)
            {
                rndGuest = 4;
            }
            if (_incoming.aiClass == AI_guest.AIClass.mage)
            {
                rndGuest = 5;
            }
            if (_incoming.aiClass == AI_guest.AIClass.rogue)
            {
                rndGuest = 6;
            }

            // This path sets no material, guestRef or colorRef, and rolls no wants or baggage.
            // Attributes come straight from the level, and fight intent comes from the fight deck.
            GameObject temp = Instantiate(guestObj[rndGuest], Global.currentLevel.spawnPoints[rndSpawn].position, Global.currentLevel.spawnPoints[rndSpawn].rotation);
            temp.name = guestObj[rndGuest].name + "_" + UnityEngine.Random.Range(10000, 99999).ToString();
            Global.statistics.visitors++;
            bool[] transArr = null;
            AI_guest tempAI = temp.GetComponent<AI_guest>();
            if (tempAI.aiClass == AI_guest.AIClass.localGuest)
            {
                transArr = Global.currentLevel.attLocalGuests;
            }
            if (tempAI.aiClass == AI_guest.AIClass.wizard)
            {
                transArr = Global.currentLevel.attWizards;
            }
            if (tempAI.aiClass == AI_guest.AIClass.warrior)
            {
                transArr = Global.currentLevel.attKnights;
            }
            if (tempAI.aiClass == AI_guest.AIClass.barbarian)
            {
                transArr = Global.currentLevel.attBarbarians;
            }
            if (tempAI.aiClass == AI_guest.AIClass.bard)
            {
                transArr = Global.currentLevel.attBards;
            }
            if (tempAI.aiClass == AI_guest.AIClass.mage)
            {
                transArr = Global.currentLevel.attMages;
            }
            if (tempAI.aiClass == AI_guest.AIClass.rogue)
            {
                transArr = Global.currentLevel.attRogues;
            }
            AIController tempAIController = temp.GetComponent<AIController>();
            tempAIController.wantsRoom = transArr[0];
            tempAIController.wantsDrink = transArr[1];
            tempAIController.wantsFood = transArr[2];
            tempAIController.wantsStudy = transArr[3];
            tempAIController.wantsSpa = transArr[4];
            tempAIController.wantsWorkout = transArr[5];
            tempAIController.wantsBuy = transArr[6];
            tempAIController.wantsSell = transArr[7];
            tempAIController.wantsGamble = transArr[8];
            tempAIController.wantsRange = transArr[9];
            tempAIController.wantsFight = GetFightBool();

            tempAI.EnterTavern(Global.currentLevel.gatePoints[rndSpawn]);
            guestList.Add(tempAIController);
            float rndSpawnTime = UnityEngine.Random.Range(0.05f, 0.15f);
            yield return new WaitForSeconds(rndSpawnTime);
        }
    }
    #endregion
    #region Coupon

    public void StartCouponThread(AdminBar.CouponType _cType)
    {
        // Restarting replaces any running coupon loop, so only one coupon type spawns at a time.
        if (CouponSpawn != null)
        {
            StopCoroutine(CouponSpawn);
        }
        CouponSpawn = CouponSpawnCo(_cType);
        StartCoroutine(CouponSpawn);
    }

    public void EndCouponThread()
    {
        // Stops the stored coroutine if one was ever started; the handle itself is not cleared.
        if (CouponSpawn != null)
        {
            StopCoroutine(CouponSpawn);
        }
    }
    /// <summary>
    /// CouponsCo
    /// </summary>
    public IEnumerator CouponSpawnCo(AdminBar.CouponType _ct)
    {
        // The loop runs while office group 0 is active, checked only after each wait, so switching
        // the group off ends it within one 10 to 20 second pause. While the tavern is closed, no
        // guest spawns but the timer keeps running.
        while (Global.officeController.groups[0].isActive)
        {
            GameObject _guest = null;
            if (Global.tavern.isOpen)
            {
                SpawnCouponGuests(_ct, out _guest);
            }
            float wait = UnityEngine.Random.Range(10f, 20f);
            yield return new WaitForSeconds(wait);
        }
    }
    /// <summary>
    /// Naming is bad, but spawnable is to be used in SpawnCouponGuests to seek spawnable races
    /// </summary>
    public void GenerateCouponSpawnables()
    {
        // The flag is set before filling. Indices follow the deck order, and bard (4) and jester
        // (7) are never added here.
        spawnableGenerated = true;
        if (Global.currentLevel.probLocalGuest > 0)
        {
            spawnable.Add(0);
        }
        if (Global.currentLevel.probWizard > 0)
        {
            spawnable.Add(1);
        }
        if (Global.currentLevel.probKnight > 0)
        {
            spawnable.Add(2);
        }
        if (Global.currentLevel.probBarbarian > 0)
        {
            spawnable.Add(3);
        }
        if (Global.currentLevel.probMage > 0)
        {
            spawnable.Add(5);
        }
        if (Global.currentLevel.probRogue > 0)
        {
            spawnable.Add(6);
        }
    }
    /// <summary>
    /// Spawns guest with a given coupon. uses the CouponType enum
    /// </summary>
    /// <param name="_ct">Coupon Type</param>
    public void SpawnCouponGuests(AdminBar.CouponType _ct, out GameObject _guest)
    {
        #region SWITCH AND GENERATE AI EQUALS
        // Picks the guestObj index per coupon. Drink draws any class in spawnable uniformly, Gym
        // uses Range(2,4) for knight or barbarian, Archery is always rogue and Spa is always local
        // guest. A coupon type not handled here keeps index 0 and an empty CouponAndDiscounts.
        int rand = 0;
        CouponAndDiscounts tempCAD = new CouponAndDiscounts();
        switch (_ct)
        {
            case AdminBar.CouponType.Drink:
                // The spawnable list is built lazily on the first Drink coupon and reused after
                // that.
                if (!spawnableGenerated)
                {
                    GenerateCouponSpawnables();
                }
                rand = spawnable[UnityEngine.Random.Range(0, spawnable.Count)];
                tempCAD.freeDrink = true;
                break;
            case AdminBar.CouponType.Gym:
                rand = UnityEngine.Random.Range(2, 4);
                tempCAD.freeGym = true;
                break;
            case AdminBar.CouponType.ArcaneStudy:
                // Range(0,3) yields 0, 1 or 2, and 2 is remapped to 5, so local guest, wizard and
                // mage each come one time in three.
                rand = UnityEngine.Random.Range(0, 3);
                if (rand == 2)
                {
                    rand = 5;
                }
                tempCAD.freeStudy = true;
                break;
            case AdminBar.CouponType.Archery:
                rand = 6;
                tempCAD.freeRange = true;
                break;
            case AdminBar.CouponType.Spa:
                rand = 0;
                tempCAD.freeSpa = true;
                break;
        }
        #endregion
        int rndSpawn = UnityEngine.Random.Range(0, Global.currentLevel.spawnPoints.Count);
        GameObject temp = Instantiate(guestObj[rand], Global.currentLevel.spawnPoints[rndSpawn].position, Global.currentLevel.spawnPoints[rndSpawn].rotation);
        _guest = temp;
        AI_guest tempAI = temp.GetComponent<AI_guest>();
        tempAI.guestRef = rand;
        // As in SpawnGuest, colorRef must be copied right after this material pick, because the
        // index travels through lastGuestColor.
        tempAI.r.sharedMaterial = GetGuestMaterial(temp.GetComponent<AI_guest>().aiClass);
        AIController tempAIController = temp.GetComponent<AIController>();
        tempAIController.colorRef = lastGuestColor;
        temp.name = guestObj[rand].name + "_" + UnityEngine.Random.Range(10000, 99999).ToString();
        Global.statistics.visitors++;

        bool[] tempArr = null;
        // Here the roll stands, because wantsFight is not assigned again below. Range(0,100) gives
        // 0 to 99 and the test is <=, so barFight 10 lets 11 of 100 rolls through, about 11
        // percent.
        int fightRoll = UnityEngine.Random.Range(0, 100);
        if (fightRoll <= Global.currentLevel.barFight)
        {
            temp.GetComponent<AIController>().wantsFight = true;
        }
        if (tempAI.aiClass == AI_guest.AIClass.localGuest)
        {
            tempArr = Global.currentLevel.attLocalGuests;
        }
        if (tempAI.aiClass == AI_guest.AIClass.wizard)
        {
            tempArr = Global.currentLevel.attWizards;
        }
        if (tempAI.aiClass == AI_guest.AIClass.warrior)
        {
            tempArr = Global.currentLevel.attKnights;
        }
        if (tempAI.aiClass == AI_guest.AIClass.barbarian)
        {
            tempArr = Global.currentLevel.attBarbarians;
        }
        if (tempAI.aiClass == AI_guest.AIClass.bard)
        {
            tempArr = Global.currentLevel.attBards;
        }
        if (tempAI.aiClass == AI_guest.AIClass.mage)
        {
            tempArr = Global.currentLevel.attMages;
        }
        if (tempAI.aiClass == AI_guest.AIClass.rogue)
        {
            tempArr = Global.currentLevel.attRogues;
        }
       
        tempAIController.wantsRoom = tempArr[0];
        tempAIController.wantsDrink = tempArr[1];
        tempAIController.wantsFood = tempArr[2];
        tempAIController.wantsStudy = tempArr[3];
        tempAIController.wantsSpa = tempArr[4];
        tempAIController.wantsWorkout = tempArr[5];
        tempAIController.wantsBuy = tempArr[6];
        tempAIController.wantsSell = tempArr[7];
        tempAIController.wantsGamble = tempArr[8];
        tempAIController.wantsRange = tempArr[9];

        // The coupon is attached before the want rolls so that its flags can exempt the want it
        // covers.
        tempAIController.cad = tempCAD;
        tempAIController.couponInHand = Instantiate(couponObj, tempAIController.rHandRef.position, tempAIController.rHandRef.rotation, tempAIController.rHandRef);

        #region RANDOMNESS ON WANTS
        // A want covered by the coupon skips its roll and keeps its attribute value; for example,
        // freeGym keeps wantsWorkout true whenever the class attribute is true. The coupon never
        // turns on a want that the class attributes leave off.
        if (tempAIController.wantsSpa && tempCAD.freeSpa == false)
        {
            float wantToSpaRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToSpaRNG > Global.currentLevel.spaProbability)
            {
                tempAIController.wantsSpa = false;
            }
        }

        if (tempAIController.wantsStudy && tempCAD.freeStudy == false)
        {
            float wantToStudyRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToStudyRNG > Global.currentLevel.studyProbability)
            {
                tempAIController.wantsStudy = false;
            }
        }

        if (tempAIController.wantsWorkout && tempCAD.freeGym == false)
        {
            float wantToWorkoutRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToWorkoutRNG > Global.currentLevel.gymProbability)
            {
                tempAIController.wantsWorkout = false;
            }
        }

        if (tempAIController.wantsRange && tempCAD.freeRange == false)
        {
            float wantsToRange = UnityEngine.Random.Range(0f, 100);
            if (wantsToRange > Global.currentLevel.rangeProbability)
            {
                tempAIController.wantsRange = false;
            }
        }

        if (tempAIController.wantsBuy)
        {
            float wantToShoplRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToShoplRNG > Global.currentLevel.shopProbability)
            {
                tempAIController.wantsBuy = false;
            }
        }

        if (tempAIController.wantsGamble)
        {
            float wantToGambleRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToGambleRNG > Global.currentLevel.gambleProbability)
            {
                tempAIController.wantsGamble = false;
            }
        }
        #endregion

        // Coupon guests enter through the gate matching their spawn point and get no baggage roll.
        tempAI.EnterTavern(Global.currentLevel.gatePoints[rndSpawn]);
        guestList.Add(temp.GetComponent<AIController>());
    }
    #endregion
    #region Discount
    public void StartDiscountThread(AdminBar.CouponType _cType)
    {
        // Mirrors StartCouponThread with its own handle, so the coupon and discount loops run
        // independently of each other.
        if (DiscountSpawn != null)
        {
            StopCoroutine(DiscountSpawn);
        }
        DiscountSpawn = DiscountSpawnCo(_cType);
        StartCoroutine(DiscountSpawn);
    }

    public void EndDiscountThread()
    {
        // Stops the stored discount coroutine if one was ever started; the handle is not cleared.
        if (DiscountSpawn != null)
        {
            StopCoroutine(DiscountSpawn);
        }
    }
    /// <summary>
    /// DiscountCo
    /// </summary>
    public IEnumerator DiscountSpawnCo(AdminBar.CouponType _ct)
    {
        // The first discount guest can appear only after 4 seconds. After that, while office group
        // 1 is active, one spawns each 40 to 60 seconds whenever the tavern is open.
        yield return new WaitForSeconds(4f);
        while (Global.officeController.groups[1].isActive)
        {
            GameObject _guest = null;
            if (Global.tavern.isOpen)
            {
                SpawnDiscountGuests(_ct, out _guest);
            }
            float wait = UnityEngine.Random.Range(40f, 60f);
            yield return new WaitForSeconds(wait);
        }
    }
    /// <summary>
    /// Spawns discount guests, uses CouponType Bard and Jester
    /// </summary>
    public void SpawnDiscountGuests(AdminBar.CouponType _ct, out GameObject _guest)
    {
        #region SWITCH AND GENERATE AI EQUALS
        // Bard maps to guestObj 4 and Jester to 7, both with the half-price flag. Any other type
        // keeps index 0 and empty flags.
        int rand = 0;
        CouponAndDiscounts tempCAD = new CouponAndDiscounts();
        switch (_ct)
        {
            case AdminBar.CouponType.Bard:
                rand = 4;
                tempCAD.discountHalfPrice = true;
                break;
            case AdminBar.CouponType.Jester:
                rand = 7;
                tempCAD.discountHalfPrice = true;
                break;
        }
        #endregion

        int rndSpawn = UnityEngine.Random.Range(0, Global.currentLevel.spawnPoints.Count);
        GameObject temp = Instantiate(guestObj[rand], Global.currentLevel.spawnPoints[rndSpawn].position, Global.currentLevel.spawnPoints[rndSpawn].rotation);
        _guest = temp;
        AI_guest tempAI = temp.GetComponent<AI_guest>();
        tempAI.guestRef = rand;
        tempAI.r.sharedMaterial = GetGuestMaterial(temp.GetComponent<AI_guest>().aiClass);
        AIController tempAIController = temp.GetComponent<AIController>();
        tempAIController.colorRef = lastGuestColor;
        temp.name = guestObj[rand].name + "_" + UnityEngine.Random.Range(10000, 99999).ToString();
        Global.statistics.visitors++;

        bool[] tempArr = null;
        int fightRoll = UnityEngine.Random.Range(0, 100);
        if (fightRoll <= Global.currentLevel.barFight)
        {
            temp.GetComponent<AIController>().wantsFight = true;
        }
        // Only bard and jester attributes are looked up, matching the two types handled above.
        if (tempAI.aiClass == AI_guest.AIClass.bard)
        {
            tempArr = Global.currentLevel.attBards;
        }
        if (tempAI.aiClass == AI_guest.AIClass.jester)
        {
            tempArr = Global.currentLevel.attJester;
        }

        tempAIController.wantsRoom = tempArr[0];
        tempAIController.wantsDrink = tempArr[1];
        tempAIController.wantsFood = tempArr[2];
        tempAIController.wantsStudy = tempArr[3];
        tempAIController.wantsSpa = tempArr[4];
        tempAIController.wantsWorkout = tempArr[5];
        tempAIController.wantsBuy = tempArr[6];
        tempAIController.wantsSell = tempArr[7];
        tempAIController.wantsGamble = tempArr[8];
        tempAIController.wantsRange = tempArr[9];

        tempAIController.cad = tempCAD;
        // The discount prop replaces the coupon prop used by SpawnCouponGuests, parented to the
        // same right-hand transform.
        tempAIController.couponInHand = Instantiate(discountObj, tempAIController.rHandRef.position, tempAIController.rHandRef.rotation, tempAIController.rHandRef);

        #region RANDOMNESS ON WANTS
        // The CouponAndDiscounts built here sets only discountHalfPrice, so the free-use checks
        // are always false and every optional want is rolled as it is for normal guests.
        if (tempAIController.wantsSpa && tempCAD.freeSpa == false)
        {
            float wantToSpaRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToSpaRNG > Global.currentLevel.spaProbability)
            {
                tempAIController.wantsSpa = false;
            }
        }

        if (tempAIController.wantsStudy && tempCAD.freeStudy == false)
        {
            float wantToStudyRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToStudyRNG > Global.currentLevel.studyProbability)
            {
                tempAIController.wantsStudy = false;
            }
        }

        if (tempAIController.wantsWorkout && tempCAD.freeGym == false)
        {
            float wantToWorkoutRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToWorkoutRNG > Global.currentLevel.gymProbability)
            {
                tempAIController.wantsWorkout = false;
            }
        }

        if (tempAIController.wantsRange && tempCAD.freeRange == false)
        {
            float wantsToRange = UnityEngine.Random.Range(0f, 100);
            if (wantsToRange > Global.currentLevel.rangeProbability)
            {
                tempAIController.wantsRange = false;
            }
        }

        if (tempAIController.wantsBuy)
        {
            float wantToShoplRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToShoplRNG > Global.currentLevel.shopProbability)
            {
                tempAIController.wantsBuy = false;
            }
        }

        if (tempAIController.wantsGamble)
        {
            float wantToGambleRNG = UnityEngine.Random.Range(0f, 100);
            if (wantToGambleRNG > Global.currentLevel.gambleProbability)
            {
                tempAIController.wantsGamble = false;
            }
        }
        #endregion

        tempAI.EnterTavern(Global.currentLevel.gatePoints[rndSpawn]);
        guestList.Add(temp.GetComponent<AIController>());

    }
    #endregion
    public bool GetFightBool()
    {
        // Fight intent is drawn from a 30-slot deck in which barFight slots are true. With
        // barFight 6, each block of 30 draws yields exactly 6 fighters in random order. A barFight
        // of 0 or 1 returns false without touching the deck.
        bool result = false;
        if (Global.currentLevel.barFight > 1)
        {
            bool renew = false;
            // The deck is rebuilt on first use (fightCount -1) and again after slot 29 has been
            // read.
            if (fightCount < 0 || fightCount >= 30) { renew = true; }
            if (renew)
            {
                fightCount = 0;
                fightBoolArr = new bool[30];
                for (int i = 0; i < Global.currentLevel.barFight; i++)
                {
                    fightBoolArr[i] = true;
                }
                // Same swap shuffle as the guest deck, so the number of true slots stays the same.
                for (int i = 0; i < fightBoolArr.Length; i++)
                {
                    int random = Random.Range(0, fightBoolArr.Length);
                    bool temp = fightBoolArr[random];
                    fightBoolArr[random] = fightBoolArr[i];
                    fightBoolArr[i] = temp;
                }
            }
            result = fightBoolArr[fightCount];
            // fightCount is shared by SpawnGuest and EmergencyCo, so both paths draw from one
            // deck.
            fightCount++;
        }
        return result;
    }
    #region New Free Grid Search Method
    Collider[] FindGridsInRadius(float _radius, Vector3 _position)
    {
        // Returns every collider on the grid layer mask that touches the sphere.
        Collider[] col = Physics.OverlapSphere(_position, _radius, Global.grid.gridMask);
        return col;
    }

    Vector3 FindRandomDestinationRadius(out bool found, Vector3 _pos)
    {
        // Searches within 6 units of _pos. An exception from the overlap query is logged and
        // reported as not found, with Vector3.zero.
        float searchDist = 6f;
        found = false;
        bool errorStatus = false;
        Collider[] col = null;
        try
        {
            col = FindGridsInRadius(searchDist, _pos);
        }
        catch (System.Exception e)
        {
            errorStatus = true;
            Debug.Log("Could not find any collider in near grids. " + e);
        }
        if (!errorStatus)
        {
            // A panel counts as free only when it holds no room, item or door and its GameObject
            // is active.
            List<GridPanel> colScripts = new List<GridPanel>();
            foreach (var item in col)
            {
                GridPanel temp = item.GetComponent<GridPanel>();
                bool isEmpty = true;
                if (temp.roomed) { isEmpty = false; }
                if (temp.itemed) { isEmpty = false; }
                if (temp.doored) { isEmpty = false; }
                if (!temp.gameObject.activeSelf) { isEmpty = false; }
                if (isEmpty)
                {
                    colScripts.Add(temp);
                }
            }
            // The loop returns during its first pass, so the result is the free panel at the
            // random index rand. With no free panel the loop is skipped, found stays false and
            // Vector3.zero is returned.
            int rand = Random.Range(0, colScripts.Count);
            for (int i = 0; i < colScripts.Count; i++)
            {
                int index = rand + i;
                if (index >= colScripts.Count) { index -= colScripts.Count; }
                found = true;
                return colScripts[index].transform.position;
            }
            return Vector3.zero;
        }
        else if (errorStatus)
        {
            found = false;
            return Vector3.zero;
        }
        return Vector3.zero;
    }

    #endregion

    public bool RegisterForFight(AIController _ai)
    {
        // Adds the guest and returns true only if it is not already listed and no fight is active.
        // A duplicate is logged, and both refusals return false.
        bool result = true;
        if (potentialFighters.Contains(_ai))
        {
            result = false;
            Debug.Log("AI is already registered but is requesting to be registered to potential fighters list");
        }
        if (!cfcEmpty)
        {
            result = false;
        }
        if (result) { potentialFighters.Add(_ai); }
        return result;
    }

    public void FightEnded(FightCase _fc)
    {
        // Only the case that is currently running can end the fight. It destroys the rig if one
        // still exists, clears the case and reopens registration and pairing.
        if (_fc == currentFightCase)
        {
            if (currentFightCase.fightRig != null)
            {
                Destroy(currentFightCase.fightRig.gameObject);
            }
            currentFightCase = null;
            cfcEmpty = true;
        }
        else if (_fc != currentFightCase)
        {
            // A different case is only logged; all state is left unchanged.
            Debug.Log("Fight ended fc class is not equal to current FightCase, something went wrong");
        }
    }
}
