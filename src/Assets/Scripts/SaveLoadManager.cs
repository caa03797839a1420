/*
 * Captures the running game's state from the shared Global objects into a serializable SaveData
 * tree and writes it with BinaryFormatter to a numbered file under a Saves folder one level above
 * Application.dataPath. SaveGame first calls Save, which fills the held SaveData in place, and
 * writes the file only when Save reports success. LoadGame reads a numbered file back into that
 * same field through a binder that limits which types may be created. LoadPrebuiltNewGame reads a
 * fixed level file into Global.currentSaveData instead. Vectors and rotations are stored as plain
 * float arrays so that every saved type is a primitive, a string or a type from SaveData's own
 * assembly.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Scene component that other code reaches through Global.saveLoadManager; it keeps one SaveData
/// that is reused for every save and replaced on every numbered load.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{

    /// <summary>
    /// Save writes into this object rather than creating a new one, so it must be assigned before
    /// SaveGame. If it is null, the first assignment in Save throws, the catch returns false and no
    /// file is written.
    /// </summary>
    public SaveData sd;

    void Awake()
    {
        // Registration happens in Awake, so callers that run before this component wakes will find
        // Global.saveLoadManager unset.
        Global.saveLoadManager = this;
    }

    public void SaveGame(string _saveFileName, int _ref)
    {
        // The path goes up one level from the data folder, so slot 3 resolves to
        // "<dataPath>/../Saves/SaveFile_3.sav". File.Create replaces an existing file in that slot
        // and throws if the Saves folder does not exist.
        string path = Application.dataPath + "/../Saves/SaveFile_" + _ref.ToString () + ".sav";
        // The snapshot is built before any file is opened, so a failed Save leaves the previous
        // file for this slot untouched.
        bool saveCompleted = Save(_saveFileName);
        if(saveCompleted)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream fileStream = File.Create(path);
            // Serializes the whole object graph reachable from sd, including every nested array of
            // data records.
            binaryFormatter.Serialize(fileStream, sd);
            fileStream.Close();
        }
    }

    public void LoadGameBar(int _ref)
    {

    }

    public void LoadGame(int _ref)
    {
        // Uses the same naming scheme as SaveGame, so the same _ref reads back what SaveGame
        // wrote. FileMode.Open throws if that slot has never been saved.
        string path = Application.dataPath + "/../Saves/SaveFile_" + _ref.ToString () + ".sav";
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // Every type named in the stream passes through SaveDataBinder.BindToType before it is
        // created, so a file that names any other type fails with a SerializationException.
        binaryFormatter.Binder = new SaveDataBinder();
        FileStream fileStream = File.Open(path, FileMode.Open);
        // Only replaces the held SaveData; nothing in this method applies the loaded values to the
        // scene.
        sd = (SaveData)binaryFormatter.Deserialize(fileStream);
        fileStream.Close();
    }

    public void LoadPrebuiltNewGame()
    {
        // A fixed level file rather than a numbered slot, and the result goes to
        // Global.currentSaveData, not to sd.
        string path = Application.dataPath + "/../LevelData/LevelNinePrebuilt.sav";
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        FileStream fileStream = File.Open(path, FileMode.Open);
        Global.currentSaveData = (SaveData)binaryFormatter.Deserialize(fileStream);
        fileStream.Close();
    }

    /// <summary>
    /// Copies live values from the Global controllers into sd and returns true. Any exception along
    /// the way, such as a missing component or an index past the end of a collection, is logged and
    /// turns into false. Fields written before the failure stay changed in sd.
    /// </summary>
    public bool Save(string _fileName)
    {
        try
        {
        // SaveData is a class, so s is the same object as sd, and every write below changes sd
        // directly.
        SaveData s = sd;

        s.saveName = _fileName;
        // ToShortDateString and ToShortTimeString follow the current culture, so this display
        // string is formatted differently on different machines.
        s.dateSaved = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        s.level = Global.currentLevel.levelInt;
        s.buildVersion = Global.buildVersion;
        s.compVersion = Global.compVersion;
        s.camPos = V3(Global.controller.camRig.position);

        s.money = Global.money.gold;
        s.reputation = Global.tavern.reputation;
        s.remainingTimer = Global.tavern.remainingTimer;

        s.timeOfMonth = Global.date.timeOfMonth;
        s.month = Global.date.month;
        s.year = Global.date.year;

        s.tavernName = Global.tavern.tavernName;
        s.tavernShowName = Global.tavern.tavernShowName;
        s.haveCleared = Global.tavern.haveClearedLevel;
        s.haveBailedOut = Global.money.haveBailedOut;

        // The flags keep the order of currentLevel.quakes, so entry i belongs to quake i of the
        // same level.
        s.quakeDoneData = new bool[Global.currentLevel.quakes.Count];
        for(int i = 0; i < s.quakeDoneData.Length; i++)
            s.quakeDoneData[i] = Global.currentLevel.quakes[i].done;

        // Position and rotation default to zero and identity (0,0,0,1) and are overwritten only
        // when a kid is present; kidInTavern tells a loader which case applies.
        s.kidArr = new KidData();
        s.kidArr.kidInTavern = false;
        s.kidArr.kidPos = V3(Vector3.zero);
        s.kidArr.kidRot = Q(Quaternion.identity);
        if (Global.wasabi.currentKid != null)
        {
            s.kidArr.kidInTavern = true;
            s.kidArr.kidPos = V3(Global.wasabi.currentKid.transform.position);
            s.kidArr.kidRot = Q(Global.wasabi.currentKid.transform.rotation);
        }

        // Same pattern as the kid record: defaults first, then real values only when a current
        // guard exists.
        s.guardArr = new GuardData();
        s.guardArr.guardInTavern = false;
        s.guardArr.guardPos = V3(Vector3.zero);
        s.guardArr.guardRot = Q(Quaternion.identity);
        if (Global.wasabi.currentGuard != null)
        {
            s.guardArr.guardInTavern = true;
            s.guardArr.guardPos = V3(Global.wasabi.currentGuard.transform.position);
            s.guardArr.guardRot = Q(Global.wasabi.currentGuard.transform.rotation);
        }

        s.dirtArr = new DirtData[Global.dirt.dirts.Count];
        for (int i = 0; i < Global.dirt.dirts.Count; i++)
        {
            DirtData d = new DirtData();
            d.dirtPos = V3(Global.dirt.dirts[i].transform.position);
            s.dirtArr[i] = d;
        }

        // guestArr keeps the order of guestList, which is what lets the baggage index below refer
        // to a guest by position.
        s.guestArr = new GuestData[Global.guest.guestList.Count];
        for (int i = 0; i < Global.guest.guestList.Count; i++)
        {
            GuestData g = new GuestData();
            AIController ai = Global.guest.guestList[i];
            g.guestPos = V3(ai.transform.position);
            g.guestRot = Q(ai.transform.rotation);
            // guestType is taken from guestRef, so the consistency checks below decide whether it
            // matches the guest's class.
            g.guestType = ai.GetComponent<AI_guest>().guestRef;
            g.guestColor = ai.colorRef;

            AI_guest ag = ai.GetComponent<AI_guest>();
            // The checks expect localGuest=0, wizard=1, warrior=2, barbarian=3, bard=4, mage=5 and
            // rogue=6. On a mismatch they only log "SaveError" with the guest object as context,
            // and saving continues with the stored guestRef.
            if (ag.aiClass == AI_guest.AIClass.localGuest && ag.guestRef != 0)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.wizard && ag.guestRef != 1)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.warrior && ag.guestRef != 2)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.barbarian && ag.guestRef != 3)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.bard && ag.guestRef != 4)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.mage && ag.guestRef != 5)
                Debug.Log("SaveError", ag.gameObject);
            if (ag.aiClass == AI_guest.AIClass.rogue && ag.guestRef != 6)
                Debug.Log("SaveError", ag.gameObject);


            g.aState = ai.aState;
            g.happiness = ai.happiness;
            g.tiredness = ai.tiredness;
            g.patience = ai.patience;
            g.bladder = ai.bladder;
            g.drunk = ai.drunk;
            g.wantsRoom = ai.wantsRoom;
            g.wantsSharedRoom = ai.wantsSharedRoom;
            g.wantsDrink = ai.wantsDrink;
            g.wantsFood = ai.wantsFood;
            g.wantsStudy = ai.wantsStudy;
            g.wantsSpa = ai.wantsSpa;
            g.wantsWorkout = ai.wantsWorkout;
            g.wantsFight = ai.wantsFight;
            g.wantsBuy = ai.wantsBuy;
            g.wantsGamble = ai.wantsGamble;
            g.wantsRange = ai.wantsRange;

            g.bookedRoom = ai.bookedRoom;

            g.musicBlessed = ai.musicBlessed;
            g.totalMusicHappiness = ai.totalMusicHappiness;
            g.fireBlessed = ai.fireBlessed;
            g.totalGoldSpent = ai.totalGoldSpent;

            // Copies each element of the live history list into a new array, so later additions to
            // the list do not change the snapshot's array length.
            g.history = new History[ai.history.Count];
            for (int h = 0; h < g.history.Length; h++)
            {
                g.history[h] = ai.history[h];
            }

            g.cad = ai.cad;

            // Only guests that carry an AI_Maestro component get the maestro and contract fields;
            // for all other guests those fields keep their default values.
            AI_Maestro ai_m = ai.GetComponent<AI_Maestro>();
            if(ai_m != null)
            {
                g.mName = ai_m.mName;
                g.mContracted = ai_m.contracted;
                g.mCommence = ai_m.contractCommenceTime;
                g.mRemaining = ai_m.remaining;
                g.mContractLength = ai_m.contract;
                g.mExpense = ai_m.expenseAmount;
                g.mContractMonth = ai_m.contractMonth;
                g.mContract = ai_m.contractAmount;
                g.canBeContracted = ag.canBeContracted;
                g.maestroBeginTime = ag.maestroBeginTime;
                g.maestroDuration = ag.maestroDuration;
            }
            

            s.guestArr[i] = g;
        }

        s.activeBaggage = new BaggageClassSave[Global.baggageController.activeBaggage.Count];
        for(int i = 0; i < Global.baggageController.activeBaggage.Count; i++)
        {
            // Writes the owner's position in guestList back onto the live baggage object as well
            // as into the save. List.IndexOf gives -1 when the owner is no longer in guestList;
            // for example, an owner at position 2 stores index 2, which matches guestArr[2].
            Global.baggageController.activeBaggage[i].index = Global.guest.guestList.IndexOf(Global.baggageController.activeBaggage[i]._owner);
            BaggageClassSave b = new BaggageClassSave();
            b.index = Global.baggageController.activeBaggage[i].index;
            b.state = Global.baggageController.activeBaggage[i].state;
            b.type = Global.baggageController.activeBaggage[i].type;
            s.activeBaggage[i] = b;
        }

        s.storedBaggage = new BaggageClassSave[Global.baggageController.storedBaggage.Count];
        for(int i = 0; i < Global.baggageController.storedBaggage.Count; i++)
        {
            // Same owner-to-index mapping as for active baggage, using the same guestList order.
            Global.baggageController.storedBaggage[i].index = Global.guest.guestList.IndexOf(Global.baggageController.storedBaggage[i]._owner);
            BaggageClassSave b = new BaggageClassSave();
            b.index = Global.baggageController.storedBaggage[i].index;
            b.state = Global.baggageController.storedBaggage[i].state;
            b.type = Global.baggageController.storedBaggage[i].type;
            s.storedBaggage[i] = b;
        }

        // staffArr keeps the order of staffList.
        s.staffArr = new StaffData[Global.staff.staffList.Count];
        for (int i = 0; i < Global.staff.staffList.Count; i++)
        {
            StaffData st = new StaffData();
            AIController ai = Global.staff.staffList[i];
            AI_staff ast = ai.GetComponent<AI_staff>();

            st.staffPos = V3(ai.transform.position);
            st.staffRot = Q(ai.transform.rotation);
            st.staffType = ast.staffRef;
            st.staffName = ai.aName;
            st.aState = ai.aState;
            st.happiness = ai.happiness;
            st.tiredness = ai.tiredness;
            st.patience = ai.patience;
            st.bladder = ai.bladder;

            st.aWage = ai.aWage;
            st.aPotential = ai.aPotential;
            st.aInfo = ai.aInfo;
            st.aAbility = ai.aAbility;

            st.history = new History[ai.history.Count];
            for (int h = 0; h < st.history.Length; h++)
            {
                st.history[h] = ai.history[h];
            }

            st.exp = ast.exp;
            st.level = ast.level;

            st.haveAreaToCover = ast.haveAreaToCover;
            st.areaArr = new int[ast.coverArea.Count];
            for (int a = 0; a < ast.coverArea.Count; a++)
            {
                // Cover areas are stored as their sibling index under their parent transform, so
                // restoring them depends on the parent keeping the same child order.
                st.areaArr[a] = ast.coverArea[a].transform.GetSiblingIndex();
            }

            // Exactly 32 perk flags are copied. A perks collection shorter than 32 throws here,
            // and the catch then makes Save return false.
            st.perks = new bool[32];
            for (int p = 0; p < 32; p++)
            {
                st.perks[p] = ast.perks[p];
            }
            st.trainForPerk = ast.trainForPerk;
            st.perkToTrain = ast.perkToTrain;
            st.trainingRemaining = ast.trainingRemaining;

            st.baseImg = ast.baseImg;
            st.eyeImg = ast.eyeImg;
            st.bodyImg = ast.bodyImg;
            st.isMale = ast.isMale;
            st.mouthImg = ast.mouthImg;
            st.hairImg = ast.hairImg;
            st.browImg = ast.browImg;
            st.fAddImg = ast.fAddImg;
            st.accImg = ast.accImg;
            st.noseImg = ast.noseImg;

            st.p_clean = ast.p_clean;
            st.p_repair = ast.p_repair;
            st.p_water = ast.p_water;
            st.p_table = ast.p_table;
            st.p_cook = ast.p_cook;
            st.p_research = ast.p_research;
            st.p_bartend = ast.p_bartend;
            st.p_gdServe = ast.p_gdServe;
            st.p_improveMead = ast.p_improveMead;
            st.p_reception = ast.p_reception;
            st.p_shop = ast.p_shop;
            st.p_info = ast.p_info;

            s.staffArr[i] = st;
        }

        // Rooms are read in the child order of roomRoot, and each room's furniture is stored
        // inside its own RoomData.
        s.roomArr = new RoomData[Global.zone.roomRoot.childCount];
        for (int i = 0; i < Global.zone.roomRoot.childCount; i++)
        {
            RoomData r = new RoomData();
            Room rm = Global.zone.roomRoot.GetChild(i).GetComponent<Room>();

            r.centralPos = V3(rm.centralPos);
            r.buildCubeScale = V3(rm.buildCubeScale);
            r.gridCubeScale = V3(rm.gridCubeScale);
            r.boxScale = V3(rm.roomBox.transform.localScale);
            r.boxPos = V3(rm.roomBox.transform.position);
            // The room type enum is stored as its integer value, so reordering that enum changes
            // how older saves are read back.
            r.roomType = (int)rm.type;
            r.doorPos = V3(rm.door.transform.position);
            r.roomSize = rm.roomSize;
            r.roomVert = rm.roomVert;
            r.roomHori = rm.roomHori;

            FurnitureData[] fa = new FurnitureData[rm.roomFurniture.Count];
            for (int f = 0; f < rm.roomFurniture.Count; f++)
            {
                FurnitureData fd = new FurnitureData();
                fd.furniturePos = V3(rm.roomFurniture[f].transform.position);
                fd.furnitureRot = Q(rm.roomFurniture[f].transform.rotation);
                fd.furnitureRef = rm.roomFurniture[f].furnitureRef;
                fa[f] = fd;
            }
            r.furnitures = fa;

            s.roomArr[i] = r;
        }

        // Items are found by tag rather than through a controller list, so only active objects
        // tagged "Item" are saved, in the order that FindGameObjectsWithTag returns them.
        GameObject[] ga = GameObject.FindGameObjectsWithTag("Item");
        s.itemArr = new ItemData[ga.Length];
        for (int i = 0; i < ga.Length; i++)
        {
            ItemData id = new ItemData();
            Item ii = ga[i].GetComponent<Item>();

            id.itemRef = ii.itemRef;
            id.itemPos = V3(ga[i].transform.position);
            id.itemRot = Q(ga[i].transform.rotation);
            id.itemUsed = ii.users;
            // itemAddData is 0 by default and becomes 1 only for an item with itemRef 0 that is
            // currently listed in io_tableAvail.
            id.itemAddData = 0;
            id.itemHp = ii.hp;
            id.itemMaxHp = ii.hpMax;
            // numRepair is read only for breakable items, which are expected to carry a
            // RepairController; other items keep the default of 0.
            if(ii.canBreak)
                id.numRepair = ga[i].GetComponent<RepairController>().numRepairs;

            if(ii.itemRef == 0 && Global.deskDirector.io_tableAvail.Contains(ii))
            {
                id.itemAddData = 1;
            }

            s.itemArr[i] = id;
        }

        s.maidenTol = Global.policy.maidenTolerance;
        s.bartenderTol = Global.policy.bartenderTolerance;
        s.handymanTol = Global.policy.handymanTolerance;
        s.receptionistTol = Global.policy.receptionistTolerance;

        s.buffIsOn = new bool[Global.buffController.buffs.Length];
        s.buffAmount = new int[Global.buffController.buffs.Length];
        s.buffLeft = new float[Global.buffController.buffs.Length];
        // The three buff arrays are parallel and indexed like buffs. A buff counts as on if it is
        // mid-thread or has a positive amount; otherwise its flag stays false and its amount and
        // time stay 0.
        for (int i = 0; i < Global.buffController.buffs.Length; i++)
        {
            s.buffIsOn[i] = false;
            if (Global.buffController.buffs[i].midThread || Global.buffController.buffs[i].amount > 0)
            {
                s.buffIsOn[i] = true;
                s.buffAmount[i] = Global.buffController.buffs[i].amount;
                // Stores the remaining share as one minus the fill; for example, a fill of 0.25 is
                // stored as 0.75.
                s.buffLeft[i] = 1f - Global.buffController.buffs[i].fill.fillAmount;
            }
        }

        s.guestRoomFee = Global.policy.guestRoomFee;
        s.sharedRoomFee = Global.policy.sharedRoomFee;
        s.liquorFee = Global.policy.liquorFee;
        s.foodFee = Global.policy.foodFee;
        s.spaFee = Global.policy.spaFee;
        s.studyFee = Global.policy.studyFee;
        s.studyDesk = Global.policy.studyDesk;
        s.studyStage = Global.policy.studyStage;
        s.gymFee = Global.policy.gymFee;
        s.gymBenchPress = Global.policy.gymBenchPress;
        s.gymExerciseMat = Global.policy.gymExerciseMat;
        s.gymTrainingDummy = Global.policy.gymTrainingDummy;
        s.rangeFee = Global.policy.rangeFee;
        s.gamblingDenFee = Global.policy.gamblingDenFee;
        s.gamblingDenSlotMachine = Global.policy.gamblingDenJackPot;
        s.gamblingDenDealerShare = Global.policy.gamblingDenDealerShare;
        s.gamblingDenSmokingCouch = Global.policy.gamblingDenSmokingCouch;
        s.gamblingDenWinProbability = Global.policy.gamblingDenWinProbability;
        s.restRoomFee = Global.policy.restRoomFee;
        s.itemShopFee = Global.policy.itemShopFee;
        s.itemShopHealthPotion = Global.policy.itemShopHealthPotion;
        s.itemShopManaPotion = Global.policy.itemShopManaPotion;
        s.itemShopScroll = Global.policy.itemShopRuneScrolls;
        s.itemShopHuntingKit = Global.policy.itemShopHuntingKit;
        s.entryFee = Global.policy.entryFee;
        s.staffBonus = Global.policy.staffBonus;

        s.guestRoomWait = Global.aiQueue.waitForGuestRoom;
        s.liquorWait = Global.aiQueue.waitForBar;
        s.foodWait = Global.aiQueue.waitForTable;
        s.spaWait = Global.aiQueue.waitForSpa;
        s.studyWait = Global.aiQueue.waitForStudy;
        s.gymWait = Global.aiQueue.waitForGym;
        s.gamblingDenWait = Global.aiQueue.waitForGamblingDen;
        s.restRoomWait = Global.aiQueue.waitForRestroom;
        s.itemShopWait = Global.aiQueue.waitForShopBuy;
        s.rangeWait = Global.aiQueue.waitForRange;

        s.totalLoan = Global.policy.totalLoan;
        s.remainingLoan = Global.policy.remainingLoan;
        s.interestRate = Global.policy.interestRate;
        s.monthlyPayment = Global.policy.monthlyRepayment;
        s.loanPortion = Global.policy.loanPortion;

        s.subscriptions = new bool[Global.magazineController.subscribed.Length];
        for(int i = 0; i < Global.magazineController.subscribed.Length; i++)
        {
            s.subscriptions[i] = Global.magazineController.subscribed[i];
        }

        // Sized by the length of subscribed but read from lastVol, so lastVol must hold at least
        // that many entries for the save to succeed.
        s.lastMag = new int[Global.magazineController.subscribed.Length];
        for(int i = 0; i < s.lastMag.Length; i++)
            s.lastMag[i] = Global.magazineController.lastVol[i];

        // Slot 0 is the current month's record. Slot 1 is the second-to-last entry of fr and slot
        // 2 the last. With one entry in fr, slot 1 stays null and slot 2 gets fr[0]; with none,
        // both stay null.
        s.financeRecord = new FinanceRecord[3];
        s.financeRecord[0] = Global.policy.thisMonth;
        if (Global.policy.fr.Count > 1)
            s.financeRecord[1] = FrToFr(Global.policy.fr[Global.policy.fr.Count - 2]);
        if (Global.policy.fr.Count > 0)
            s.financeRecord[2] = FrToFr(Global.policy.fr[Global.policy.fr.Count - 1]);

        s.impNewProportion = Global.research.impNewProportion;
        s.meadQuality = Global.research.meadQuality;
        s.currentRecipeImprovement = Global.research.currentRecipeImprovement;
        s.currentRecipeNew = Global.research.currentRecipeNew;
        s.nextRecipeImprovement = Global.research.nextRecipeImprovement;
        s.nextRecipeNew = Global.research.nextRecipeNew;

        s.recipeArr = new RecipeIconData[Global.research.recipes.Length];
        for(int i = 0; i < Global.research.recipes.Length; i++)
        {
            RecipeIconData ri = new RecipeIconData();
            ri.recipeLevel = Global.research.recipes[i].level;
            ri.riPos = V3(Global.research.recipes[i].GetComponent<RectTransform>().anchoredPosition3D);
            s.recipeArr[i] = ri;
        }

        // Always exactly 8 traded-recipe entries; a tradedAvail with fewer throws and fails the
        // save.
        s.tradedRecipeArr = new int[8];
        for(int i = 0; i < s.tradedRecipeArr.Length; i++)
        {
            s.tradedRecipeArr[i] = Global.research.tradedAvail[i];
        }

        s.tradeOfferArr = new TradeOffer[Global.competition.currentTradeOffers.Count];
        for(int i = 0; i < Global.competition.currentTradeOffers.Count; i++)
        {
            s.tradeOfferArr[i] = Global.competition.currentTradeOffers[i];
        }

        s.bluePotion = Global.research.bluePotion;
        s.redPotion = Global.research.redPotion;

        // Counts the mails that are not trashed first so the array can be sized exactly. For
        // example, 5 mails with 2 trashed give an array of 3.
        int nct2 = Global.mailController.mailList.Count;
        foreach(var m in Global.mailController.mailList) 
        {
            if(m.haveBeenTrashed)
                nct2--;
        }

        s.mailArr = new MailData[nct2];
        if(nct2 > 0)
        {
            // l1 advances only for kept mails, so the kept mails fill the array with no gaps and
            // in list order, and every stored haveBeenTrashed is false.
            int l1 = 0;
            foreach(var m in Global.mailController.mailList)
            {
                if(!m.haveBeenTrashed)
                {
                    MailData md = new MailData();
                    md.mailType = (int)m.type;
                    md.haveRead = m.haveRead;
                    md.haveBeenTrashed = m.haveBeenTrashed;
                    md.fromString = m.fromString;
                    md.titleString = m.titleString;
                    md.dateString = m.dateString;
                    md.mainString = m.mainString;
                    md.secondaryString = m.secondaryString;
                    md.yesString = m.yesString;
                    md.noString = m.noString;
                    md.scam = m.scam;
                    md.intAmount = m.intAmount;
                    // Type-specific fields are filled only for their own mail type; for other
                    // types they keep their default values.
                    if(m.type == Mail.Type.Emergency)
                    {
                        md.emergency = m.emergency;
                    }
                    if(m.type == Mail.Type.Magazine)
                    {
                        md.magazine = m.magazine;
                        md.magVol = m.magVol;
                    }
                    if(m.type == Mail.Type.Recipe)
                    {
                        md.rLetterType = m.rLetterType;
                        md.rRecipe = m.rRecipe;
                        md.rLevel = m.rLevel;
                    }
                    s.mailArr[l1] = md;
                    l1++;
                }
            }
        }

        s.scamDone = new bool[Global.scamController.scamList.Count];
        for(int i = 0; i < s.scamDone.Length; i++)
            s.scamDone[i] = Global.scamController.scamList[i].scamDone;

        s.properties = new bool[Global.currentLevel.properties.Count];
        for (int i = 0; i < Global.currentLevel.properties.Count; i++)
            s.properties[i] = Global.currentLevel.properties[i].purchased;

        // Exactly 9 competitor entries are read, so compList must have at least 9 elements.
        s.compIsOpen = new bool[9];
        s.compOpenOffset = new float[9];
        for(int i = 0; i < 9; i++)
        {
            s.compIsOpen[i] = Global.competition.compList[i].opened;
            s.compOpenOffset[i] = Global.competition.compList[i].openOffset;
        }

        s.groupData = new GroupData[Global.officeController.groups.Length];
        for(int i = 0; i < Global.officeController.groups.Length; i++)
        {
            GroupData gd = new GroupData();
            gd.isActive = Global.officeController.groups[i].isActive;
            gd.currentActive = Global.officeController.groups[i].currentActive;
            s.groupData[i] = gd;
        }

        s.isEndlessMode = Global.currentLevel.isEndlessMode;
        // An EndlessModeClass is always attached, but its fields are filled only for endless-mode
        // levels, so a loader can read it without a null check.
        s.endlessModeClass = new EndlessModeClass();
        if(s.isEndlessMode)
        {
            s.endlessModeClass.difficulty = Global.elmc.difficulty;
            s.endlessModeClass.startingGold = Global.elmc.startingGold;
            s.endlessModeClass.startingReputation = Global.elmc.startingReputation;
            s.endlessModeClass.goalReputation = Global.elmc.goalReputation;
            s.endlessModeClass.startingLoan = Global.elmc.startingLoan;
            s.endlessModeClass.maximumLoan = Global.elmc.maximumLoan;
            s.endlessModeClass.inspectionAwards = Global.elmc.inspectionAwards;
            s.endlessModeClass.groupReservation = Global.elmc.groupReservation;
            s.endlessModeClass.meadQualityLevel = Global.elmc.meadQualityLevel;
            s.endlessModeClass.recipesUnlocked = Global.elmc.recipesUnlocked;
            s.endlessModeClass.recipeLevel = Global.elmc.recipeLevel;
            s.endlessModeClass.maxmimumGuests = Global.elmc.maxmimumGuests;
            s.endlessModeClass.earthQuakeFrequency = Global.elmc.earthQuakeFrequency;
            s.endlessModeClass.stageName = Global.elmc.stageName;
        }

        return true;
        }
        catch(Exception e)
        {
            // Exceptions are only logged, so a save that fails leaves sd partly updated and writes
            // no file.
            Debug.Log("Game not saved due to error. " + e);
            return false;
        }
    }

    /// <summary>
    /// Stores a vector as {x, y, z}; for example, (1, 2, 3) becomes [1, 2, 3]. A float array passes
    /// SaveDataBinder's check, whereas a UnityEngine vector type is outside SaveData's assembly and
    /// would not.
    /// </summary>
    float[] V3(Vector3 _v)
    {
        float[] a = new float[3];
        a = new float[3];
        a[0] = _v.x;
        a[1] = _v.y;
        a[2] = _v.z;
        return a;
    }

    /// <summary>
    /// Stores a quaternion as {x, y, z, w}, so the identity rotation becomes [0, 0, 0, 1].
    /// </summary>
    float[] Q(Quaternion _q)
    {
        float[] a = new float[4];
        a = new float[4];
        a[0] = _q.x;
        a[1] = _q.y;
        a[2] = _q.z;
        a[3] = _q.w;
        return a;
    }

    /// <summary>
    /// Builds a new FinanceRecord holding the listed income, expense and balance fields of the
    /// input; any field not listed keeps its default value in the copy.
    /// </summary>
    FinanceRecord FrToFr(FinanceRecord _in)
    {
        FinanceRecord f = new FinanceRecord
        {
            accomodation = _in.accomodation,
            drink = _in.drink,
            restRoom = _in.restRoom,
            food = _in.food,
            study = _in.study,
            gym = _in.gym,
            range = _in.range,
            spa = _in.spa,
            gamblingDen = _in.gamblingDen,
            itemShop = _in.itemShop,
            loan = _in.loan,
            refund = _in.refund,
            award = _in.award,
            construction = _in.construction,
            furnitureConstruction = _in.furnitureConstruction,
            masterContract = _in.masterContract,
            staffWage = _in.staffWage,
            staffBonus = _in.staffBonus,
            loanPayback = _in.loanPayback,
            loanInterest = _in.loanInterest,
            misc = _in.misc,
            moneyStarted = _in.moneyStarted,
            moneyEnded = _in.moneyEnded

        };

        return f;
    }

    /// <summary>
    /// Limits deserialization to primitives, enums, string, decimal, DateTime, types from the same
    /// assembly as SaveData, and arrays or Lists of these.
    /// </summary>
    internal sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, and that case is rejected
            // the same way as a type that is not allowed.
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !IsAllowed(t))
                throw new SerializationException("Unexpected type in save file: " + typeName);
            return t;
        }

        static bool IsAllowed(Type t)
        {
            // Containers are judged by what they hold. For example, GuestData[] is checked as
            // GuestData, and List<string> is checked as string.
            if (t.IsArray)
                return IsAllowed(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                return IsAllowed(t.GetGenericArguments()[0]);
            // Generic types other than List<T>, such as dictionaries of library types, fail this
            // test unless they are defined in SaveData's assembly.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t.Assembly == typeof(SaveData).Assembly;
        }
    }
}

/// <summary>
/// Root record that BinaryFormatter writes and reads. Positions are float arrays of 3 and rotations
/// of 4, and every array mirrors the order of the live collection it was copied from in Save.
/// </summary>
[System.Serializable]
public class SaveData
{
    public string saveName;
    /// <summary>
    /// Display text in the saving machine's short date and time format, not a parsed DateTime.
    /// </summary>
    public string dateSaved;
    public int level;
    public string buildVersion;
    public string compVersion;
    public bool haveCleared;

    //Camera Position
    public float[] camPos;

    //Tavern Stuff
    public int money;
    public float reputation;
    public float remainingTimer;

    //Date Data
    public float timeOfMonth;
    public int month;
    public int year;

    public string tavernName;
    public string tavernShowName;

    /// <summary>
    /// One flag per quake of the saved level, in that level's order.
    /// </summary>
    public bool[] quakeDoneData;

    public bool[] subscriptions;
    /// <summary>
    /// Both arrays hold 9 entries, indexed like the competition list.
    /// </summary>
    public bool[] compIsOpen;
    public float[] compOpenOffset;

    //--- Dwarves --
    public KidData kidArr;
    public GuardData guardArr;

    //--- Misc Stuff ---

    public bool haveBailedOut;

    public DirtData[] dirtArr;
    public GuestData[] guestArr;
    public StaffData[] staffArr;
    public RoomData[] roomArr;
    public ItemData[] itemArr;
    /// <summary>
    /// Each entry's index is a position in guestArr, or -1 when the owner was not in the guest
    /// list.
    /// </summary>
    public BaggageClassSave[] activeBaggage;
    public BaggageClassSave[] storedBaggage;

    public float maidenTol;
    public float bartenderTol;
    public float handymanTol;
    public float receptionistTol;

    /// <summary>
    /// Parallel arrays indexed like the buff controller's buffs; buffLeft holds the remaining share
    /// from 0 to 1.
    /// </summary>
    public bool[] buffIsOn;
    public int[] buffAmount;
    public float[] buffLeft;

    public int guestRoomFee;
    public int sharedRoomFee;
    public int liquorFee;
    public int foodFee;
    public int spaFee;
    public int studyFee;
    public int studyDesk;
    public int studyStage;
    public int gymFee;
    public int rangeFee;
    public int gymBenchPress;
    public int gymTrainingDummy;
    public int gymExerciseMat;
    public int gamblingDenFee;
    public int gamblingDenSlotMachine;
    public int gamblingDenWinProbability;
    public int gamblingDenDealerShare;
    public int gamblingDenSmokingCouch;
    public int restRoomFee;
    public int itemShopFee;
    public int itemShopHealthPotion;
    public int itemShopManaPotion;
    public int itemShopScroll;
    public int itemShopHuntingKit;
    public int entryFee;
    public int staffBonus;
    
    public bool guestRoomWait;
    public bool liquorWait;
    public bool foodWait;
    public bool spaWait;
    public bool studyWait;
    public bool gymWait;
    public bool gamblingDenWait;
    public bool restRoomWait;
    public bool itemShopWait;
    public bool rangeWait;

    public int totalLoan;
    public int remainingLoan;
    public float interestRate;
    public int monthlyPayment;
    public float loanPortion;

    /// <summary>
    /// Three slots: current month, second-to-last past month and last past month. The last two may
    /// be null when fewer past months exist.
    /// </summary>
    public FinanceRecord[] financeRecord;

    public int impNewProportion;

    public float meadQuality;
    public float currentRecipeImprovement;
    public float currentRecipeNew;
    public float nextRecipeImprovement;
    public float nextRecipeNew;
    public RecipeIconData[] recipeArr;

    /// <summary>
    /// Always 8 entries when written by Save.
    /// </summary>
    public int[] tradedRecipeArr;

    public TradeOffer[] tradeOfferArr;

    public int bluePotion;
    public int redPotion;

    /// <summary>
    /// Holds only the mails that were not trashed, in the order of the mail list.
    /// </summary>
    public MailData[] mailArr;

    public bool[] properties;

    public int[] lastMag;
    public bool[] magsub;

    public bool[] scamDone;

    public GroupData[] groupData;

    public bool isEndlessMode;
    /// <summary>
    /// Always assigned by Save; its values are meaningful only when isEndlessMode is true.
    /// </summary>
    public EndlessModeClass endlessModeClass;
}

/// <summary>
/// Kid presence and transform. When kidInTavern is false, Save stores a zero position and identity
/// rotation.
/// </summary>
[System.Serializable]
public class KidData
{
    public bool kidInTavern;
    public float[] kidPos;
    public float[] kidRot;
}

/// <summary>
/// Same layout and defaults as KidData, for the guard.
/// </summary>
[System.Serializable]
public class GuardData
{
    public bool guardInTavern;
    public float[] guardPos;
    public float[] guardRot;
}

/// <summary>
/// One dirt object's world position as {x, y, z}.
/// </summary>
[System.Serializable]
public class DirtData
{
    public float[] dirtPos;
}

/// <summary>
/// One entry per office group, in the order of the office controller's groups.
/// </summary>
[System.Serializable]
public class GroupData
{
    public bool isActive;
    public int currentActive;
}

/// <summary>
/// Per-guest snapshot. guestType is expected to match the guest's class (localGuest 0 through rogue
/// 6), and the fields starting with m, together with canBeContracted and the maestro times, are
/// filled only for guests with an AI_Maestro component.
/// </summary>
[System.Serializable]
public class GuestData //AI_guest
{
    public float[] guestPos;
    public float[] guestRot;
    public int guestType;
    public int guestColor;

    public string aState;
    public float happiness;
    public float tiredness;
    public float bladder;
    public float patience;
    public float drunk;

    public bool wantsRoom;
    public bool wantsSharedRoom;
    public bool wantsDrink;
    public bool wantsFood;
    public bool wantsStudy;
    public bool wantsSpa;
    public bool wantsWorkout;
    public bool wantsFight;
    public bool wantsFightBack;
    public bool bookedRoom;
    public bool wantsBuy;
    public bool wantsSell;
    public bool wantsGamble;
    public bool wantsRange;

    public string mName;
    public bool mContracted;
    public int mContract;
    public int mExpense;
    public int mContractMonth;
    public float mCommence;
    public float mContractLength;
    public float mRemaining;
    public bool canBeContracted;
    public float maestroBeginTime;
    public float maestroDuration;

    public int totalGoldSpent;
    public bool fireBlessed;

    public bool musicBlessed;
    public float totalMusicHappiness;

    public History[] history;

    public CouponAndDiscounts cad;
}

/// <summary>
/// Per-staff snapshot. perks always holds 32 flags, and areaArr holds the sibling indices of the
/// cover areas under their parent transform.
/// </summary>
[System.Serializable]
public class StaffData //AI_staff
{
    public float[] staffPos;
    public float[] staffRot;
    public int staffType;
    public string staffName;
    public string aInfo;
    public int aAbility;
    public int aWage;
    public int aPotential;

    public string aState;
    public float happiness;
    public float tiredness;
    public float patience;
    public float bladder;

    public int level;
    public float exp;

    public bool haveAreaToCover;
    public int[] areaArr;

    public bool[] perks;
    public bool trainForPerk;
    public int perkToTrain;
    public float trainingRemaining;

    public History[] history;

    public int baseImg;
    public int eyeImg;
    public int bodyImg;
    public bool isMale;
    public int mouthImg;
    public int hairImg;
    public int browImg;
    public int fAddImg;
    public int accImg;
    public int noseImg;

    public bool p_clean;
    public bool p_repair;
    public bool p_water;
    public bool p_table;
    public bool p_cook;
    public bool p_research;
    public bool p_bartend;
    public bool p_gdServe;
    public bool p_improveMead;
    public bool p_reception;
    public bool p_shop;
    public bool p_info;
}

/// <summary>
/// Per-room snapshot in roomRoot child order. roomType is the integer value of the room's type
/// enum, and furnitures holds that room's furniture with world positions and rotations.
/// </summary>
[System.Serializable]
public class RoomData //Room
{
    public float[] centralPos;
    public float[] gridCubeScale;
    public float[] buildCubeScale;
    public float[] boxScale;
    public float[] boxPos;
    public int roomType;
    public float[] doorPos;
    public int roomSize;
    public int roomVert;
    public int roomHori;

    public FurnitureData[] furnitures;
}
