/*
 * Drives the pause menu, the save and load panels, the autosave timer and the lobby's load panel
 * through the simulated host, then checks what reaches disk and what a reload brings back. Each
 * test opens a level or game scene, advances simulated time with Host.Run, Host.RunUntil or
 * Host.Step, and reads save files back with BinaryFormatter to compare them with the live Global
 * state. LoadsTheStage has to be registered before a load starts, so that the Transition and
 * Stage_1 builders exist when the load asks for those scenes. BuildLobby writes the user and
 * config files before it wakes its objects. Every test ends by asserting that Host.errors is
 * empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveLoadTests
{
    /// <summary>
    /// GuestRoom is used both as a zone index (availableZones, RoomTests.BuildRoom) and as the room
    /// type, and Bench is the item reference passed to ItemTests.PlaceItem.
    /// </summary>
    const int GuestRoom = 0, Bench = 3;

    /// <summary>
    /// Starts a level with the default level data, except that reputation is set to 100 before
    /// Start runs. Callers hold the scene in a using block so it is disposed when the test ends.
    /// </summary>
    static LevelScene Open()
    {
        var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        return scene;
    }

    // The Transition scene: its loading curtain, columns, stage texts and sounds; the stage it loads is a fresh level scene.
    static void LoadsTheStage(GameScene game)
    {
        // The host calls this builder when the Transition scene loads. It fills the controller's
        // curtain sprite, one tip, five columns, curves, name tables, mixer and sounds, and then
        // wakes the objects.
        Host.sceneBuilders["Transition"] = () =>
        {
            var tc = game.Add<TransitionController>();
            tc.la = game.Add<LoadAnimator>();
            tc.la.horse = new[] { Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero) };
            tc.la.tipTexts.Add("Keep the floors clean.");
            // Five child RectTransforms, named Column0 to Column4, hang under the controller.
            tc.columns = Enumerable.Range(0, 5).Select(i => game.Child<RectTransform>(tc, "Column" + i)).ToArray();
            // Both fields share one curve instance that runs linearly from 0 to 1.
            tc.dropCurve = tc.flashCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
            // The three tables share one ten-entry array, so stage index 1 reads "Stage_1", which
            // is the scene name registered below and asserted as the active scene after a load.
            tc.levelName = tc.levelTitle = tc.levelStageNum = Enumerable.Range(0, 10).Select(i => "Stage_" + i).ToArray();
            tc.masterMixer = new AudioMixer("Master");
            tc.horseGallop = game.Add<AudioSource>("HorseGallop");
            // swoosh and outSwoosh share five one-second mono clips (44100 samples at 44100 Hz).
            tc.swoosh = tc.outSwoosh = Enumerable.Range(0, 5).Select(i => AudioClip.Create("Swoosh" + i, 44100, 1, 44100, false)).ToArray();
            game.AddTo<Outline>(tc.numText);
            game.AddTo<Outline>(tc.stageText);
            // Wake is called only after every field has been assigned.
            game.Wake();
        };
        // Loading Stage_1 builds a fresh LevelScene on the same game. The Global objects therefore
        // change, which lets the tests tell a reload apart from the old stage.
        Host.sceneBuilders["Stage_1"] = () => new LevelScene(1, 8, game).Wake();
    }

    // The Lobby scene: the menu object with Lobby, Options and the load panel's LoadPrompt, whose bars sit on panel 3.
    static LoadPrompt BuildLobby(GameScene game)
    {
        // The user record and the options JSON go to disk first, before the lobby and Options
        // objects are created and woken.
        using (var stream = File.Create(game.GamePath("User.dat"))) new BinaryFormatter().Serialize(stream, new Lobby.UserData { nickName = "Ada" });
        File.WriteAllText(game.GamePath("Config.dat"), JsonUtility.ToJson(new OptionData { wizard = true, master = 100 }));
        var lobby = game.Add<Lobby>();
        game.AddTo<LobbyAnimator>(lobby);
        lobby.masterMixer = new AudioMixer("Master");
        // There are six panels, Panel0 to Panel5. The load bars below are children of panels[3].
        lobby.panels = Enumerable.Range(0, 6).Select(i => game.Child<CanvasGroup>(lobby, "Panel" + i)).ToArray();
        var options = game.AddTo<Options>(lobby);
        options.masterMixer = lobby.masterMixer;
        options.ppp = ScriptableObject.CreateInstance<PostProcessProfile>();
        options.ppp.AddSettings<MotionBlur>();
        options.ppp.AddSettings<AmbientOcclusion>();
        var lp = game.AddTo<LoadPrompt>(lobby);
        // Eight slot bars, LoadBar0 to LoadBar7, each receive their slot index through
        // LevelScene.SaveBarParts.
        lp.sgb = Enumerable.Range(0, 8).Select(i => LevelScene.SaveBarParts(game.Child<SaveGameBar>(lobby.panels[3], "LoadBar" + i), i)).ToArray();
        // The autosave bar takes index 8. That is why SelectBar(8) followed by LoadSaveFile loads
        // the autosave in the corrupt-slot test.
        lp.asgb = LevelScene.SaveBarParts(game.Child<SaveGameBar>(lobby.panels[3], "AutoSaveBar"), 8);
        // Slot data starts empty. Callers wait for a bar's haveSaveFile before they read it.
        lp.sdList = LevelScene.EmptySlots();
        game.Wake();
        return lp;
    }

    /// <summary>
    /// Deserializes a whole save file into SaveData. Bytes that are not a serialized SaveData make
    /// Deserialize or the cast throw, so the corrupt-file test only checks existence and bar state.
    /// </summary>
    static SaveData Read(string path)
    {
        using var stream = File.OpenRead(path);
        return (SaveData)new BinaryFormatter().Deserialize(stream);
    }

    /// <summary>
    /// Holds the key down for one host step and then up for another, so the game sees a press
    /// followed by a release.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Step();
        Input.SetKey(key, false);
        Host.Step();
    }

    /// <summary>
    /// Fast speed sets timeScale to 4. Pausing drops it to 0, and resuming must bring 4 back rather
    /// than 1.
    /// </summary>
    [Fact]
    public void EscapePausesIntoTheMenuItsPanelsOpenAndCloseAndResumeRestoresTheSpeed()
    {
        using var scene = Open();
        var menu = Global.inGameMenu;
        Global.controller.SetFastSpeed();
        Assert.Equal(4f, Time.timeScale);

        Press(KeyCode.Escape);
        // The menu fades in, so its alpha is polled for up to two simulated seconds.
        Assert.True(Host.RunUntil(() => menu.cg.alpha == 1f, 2f));
        Assert.True(menu.menuIsOn);
        Assert.Equal(0f, Time.timeScale);

        // Panels 0 to 2 each slide to the anchored origin when shown and back to their topVector
        // position when closed. menuCG sits at alpha 1 while a panel is open and returns to 0 once
        // currentPanel is -1.
        for (int p = 0; p < 3; p++)
        {
            menu.ShowPanel(p);
            Assert.True(Host.RunUntil(() => menu.panels[p].GetComponent<CanvasGroup>().interactable, 2f));
            Assert.Equal(Vector2.zero, menu.panels[p].anchoredPosition);
            Assert.Equal(1f, menu.menuCG.alpha);
            menu.BackToMenu();
            Assert.True(Host.RunUntil(() => menu.currentPanel == -1, 2f));
            Assert.Equal(menu.topVector[p], menu.panels[p].anchoredPosition);
            Assert.Equal(0f, menu.menuCG.alpha);
        }

        menu.ClickResume();
        Assert.True(Host.RunUntil(() => !menu.menuIsOn, 2f));
        Assert.Equal(0f, menu.cg.alpha);
        Assert.Equal(4f, Time.timeScale);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SavingToAnEmptySlotAsksANameAndAUsedSlotAsksToOverwriteWithTheGameAsItIsNow()
    {
        using var scene = Open();
        var (menu, slp, mails) = (Global.inGameMenu, Global.inGameMenu.slp, Global.mailController);
        string path = scene.GamePath("Saves/SaveFile_2.sav");
        // Waits up to 11 s for the first mail, so the first save stores one mail and the overwrite
        // can later show that it is gone.
        Assert.True(Host.RunUntil(() => mails.mailList.Count == 1, 11f));
        menu.ShowMenu();
        menu.ShowPanel(0);
        Assert.True(Host.RunUntil(() => menu.panels[0].GetComponent<CanvasGroup>().interactable, 2f));
        // Slot 2 starts empty, so clicking it should ask for a name.
        Assert.False(slp.sgb[2].haveSaveFile);

        // An empty slot opens the name prompt (saveNameCG), not the overwrite prompt.
        slp.sgb[2].SaveGamebarClick();
        Assert.True(Host.RunUntil(() => slp.saveNameCG.interactable, 2f));
        slp.inputFieldObj.text = "Riverside";
        slp.SaveGameNow(slp.inputFieldObj);
        Assert.True(Host.RunUntil(() => slp.saveNameCG.alpha == 0f, 2f));
        var saved = Read(path);
        // The file holds the typed name, the gold at save time and the single mail.
        Assert.Equal(("Riverside", Global.money.gold, 1), (saved.saveName, saved.money, saved.mailArr.Length));
        // The bar's title and date mirror the file's saveName and dateSaved.
        Assert.Equal(("Riverside", saved.dateSaved), (slp.sgb[2].saveGameTitle.text, slp.sgb[2].saveGameDate.text));
        // textObj[0] is shown on a used bar. An emptied bar shows textObj[1] instead (see the
        // lobby delete test).
        Assert.True(slp.sgb[2].textObj[0].activeSelf);
        Assert.False(slp.sgb[1].haveSaveFile);

        menu.ClickResume();
        Assert.True(Host.RunUntil(() => !menu.menuIsOn, 2f));
        // Changes made after the first save are a trashed mail and 250 more gold, so the overwrite
        // must carry the new values.
        mails.TrashThisMail(mails.mailList[0]);
        Global.money.gold += 250;
        menu.ShowMenu();
        menu.ShowPanel(0);
        Assert.True(Host.RunUntil(() => menu.panels[0].GetComponent<CanvasGroup>().interactable, 2f));
        slp.sgb[2].SaveGamebarClick();
        // A used slot goes straight to the overwrite prompt, and the name prompt stays hidden at
        // alpha 0.
        Assert.True(Host.RunUntil(() => slp.overwriteCG.interactable, 2f));
        Assert.Equal(0f, slp.saveNameCG.alpha);
        slp.OverwriteSaveGameNow();
        Assert.True(Host.RunUntil(() => slp.overwriteCG.alpha == 0f, 2f));

        saved = Read(path);
        // The name is kept from the first save, while gold and the now empty mail list come from
        // the current game.
        Assert.Equal(("Riverside", Global.money.gold, 0), (saved.saveName, saved.money, saved.mailArr.Length));
        // Overwriting reuses SaveFile_2.sav, so the Saves folder still holds exactly one file.
        Assert.Single(Directory.GetFiles(scene.GamePath("Saves")));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AutosaveWritesEveryChosenNumberOfMinutesAndZeroTurnsItOff()
    {
        using var scene = Open();
        var (menu, options) = (Global.inGameMenu, UnityEngine.Object.FindObjectOfType<Options>());
        string path = scene.GamePath("AutoSaveFile.sav");
        menu.ShowMenu();
        menu.ShowPanel(2);
        Assert.True(Host.RunUntil(() => menu.panels[2].GetComponent<CanvasGroup>().interactable, 2f));
        // Sets the autosave value to 1, and SaveCurrent applies it. The timing below shows that 1
        // means one minute between saves.
        menu.op.autoSave.value = 1;
        options.SaveCurrent();
        menu.ClickResume();

        // With a one-minute interval there is no file at 55 s, and one appears within the next 10
        // s, around the 60 s mark.
        Host.Run(55f, 0.25f);
        Assert.False(File.Exists(path));
        Assert.True(Host.RunUntil(() => File.Exists(path), 10f));
        // One extra step passes before the file and the report log are read.
        Host.Step();
        Assert.StartsWith("Auto Save - ", Read(path).saveName);
        Assert.Equal(Global.money.gold, Read(path).money);
        Assert.StartsWith("Auto saved game: ", Global.autoSaveController.saveReportLog.text);

        // Value 0 turns autosave off. The old file is deleted, and 70 s (longer than one interval)
        // then pass without a new one.
        options.op.autoSave.value = 0;
        options.SaveCurrent();
        File.Delete(path);
        Host.Run(70f, 0.25f);
        Assert.False(File.Exists(path));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ALoadedSlotRestoresTheLevelAsItWasSaved()
    {
        // The scene is built without Open so that gold, the guest-room zone, staff rarities 3 to 5
        // and perk 0 at 100 percent can all be set before Start.
        using var scene = new LevelScene();
        (scene.level.levelStartingGold, scene.level.levelStartingReputation, scene.level.availableZones[GuestRoom]) = (5000, 100, true);
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        scene.level.availablePerks.Add(new LevelPerks { perk = 0, FreshHireProb = 100f });
        scene.Start();
        // Hires and places a bartender (job 1), then gives it mood, tiredness and exp values that
        // differ from a fresh hire.
        var hired = StaffTests.HireAndPlace(1);
        (hired.happiness, hired.tiredness, hired.GetComponent<AI_staff>().exp) = (70f, 25f, 40f);
        RoomTests.BuildRoom(scene, GuestRoom);
        ItemTests.PlaceItem(Bench, scene.grid[5, 1]);
        // Waits for a game mail and then adds a scam mail, so the list holds at least two mails of
        // different types.
        Assert.True(Host.RunUntil(() => Global.mailController.mailList.Count > 0, 11f));
        Global.mailController.AddMail(new Mail { type = Mail.Type.RewardScam, fromString = "Guild", titleString = "A reward", mainString = "Claim it.", yesString = "Claim", noString = "Ignore", scam = 2 });
        // The values set from here on differ from the level defaults, so a load that fell back to
        // defaults would fail the comparison. For example, gold 4321 differs from the starting
        // 5000.
        Global.money.gold = 4321;
        Global.tavern.reputation = 250f;
        (Global.date.month, Global.date.year) = (5, 2);
        Global.tavern.tavernName = Global.tavern.tavernShowName = "The Golden Mug";
        (Global.research.meadQuality, Global.research.redPotion, Global.research.recipes[2].level) = (3.5f, 4, 3);
        Global.policy.fr.Add(new FinanceRecord { drink = 120, range = 45, moneyStarted = 900, moneyEnded = 1100 });
        Global.policy.thisMonth.range = 30;
        (Global.policy.liquorFee, Global.policy.remainingLoan, Global.policy.maidenTolerance, Global.aiQueue.waitForBar) = (17, 2500, 0.3f, false);

        // What the save holds and the loaded level must show again; staff join this list.
        var restored = new Func<object>[]
        {
            () => string.Join("|", Global.zone.roomRoot.Cast<Transform>().Select(t => t.GetComponent<Room>()).Select(r => (r.type,
                string.Join(",", r.roomGrid.Where(g => g.roomed && g.room == r).Select(g => g.name).OrderBy(n => n)), r.roomGrid.Count(g => g.furnitured),
                r.roomFurniture.Count, r.door.transform.position, r.roomDoorGrid.name, Global.deskDirector.roombox.Contains(r.roomBox),
                r.roomFurniture.Count(f => Global.deskDirector.gr_Bed.Contains(f.GetComponent<RoomInt>()))))),
            () => string.Join("|", GameObject.FindGameObjectsWithTag("Item").Select(o => o.GetComponent<Item>()).Select(i => (i.itemRef, i.transform.position,
                string.Join(",", GameObject.FindObjectsOfType<GridPanel>().Where(g => g.itemed && g.itemsRelated.Contains(i)).Select(g => g.name)),
                Global.deskDirector.io_bench.Contains(i) && Global.deskDirector.io_benchObj.Contains(i)))),
            () => Global.money.gold, () => Global.tavern.reputation, () => (Global.date.month, Global.date.year), () => Global.tavern.tavernShowName,
            () => string.Join("|", Global.mailController.mailList.Select(m => (m.type, m.fromString, m.titleString, m.dateString, m.mainString, m.yesString, m.noString, m.scam))),
            () => (Global.research.meadQuality, Global.research.redPotion, Global.research.bluePotion, string.Join(",", Global.research.recipes.Select(r => r.level))),
            () => string.Join("|", Global.policy.fr.Append(Global.policy.thisMonth).Select(r => (r.drink, r.range, r.moneyStarted, r.moneyEnded))),
            () => (Global.policy.liquorFee, Global.policy.remainingLoan, Global.policy.maidenTolerance, Global.aiQueue.waitForBar),
            () => string.Join("|", Global.staff.staffList.Select(a => (a.tag, a.GetComponent<AI_staff>().staffRef, a.aName, a.aWage, a.aAbility, a.aPotential,
                a.GetComponent<AI_staff>().level, a.GetComponent<AI_staff>().exp, a.happiness, a.tiredness,
                string.Join(",", a.GetComponent<AI_staff>().perks.Select(p => p ? 1 : 0)), a.history.Count))),
        };
        // Snapshots each probe before saving. The probes return strings, numbers or value tuples,
        // so the same probes run after the load can be compared element by element with
        // Assert.Equal.
        var saved = restored.Select(p => p()).ToArray();
        // Writes slot 3, which is the bar selected in the load panel below.
        Global.saveLoadManager.SaveGame("Keep", 3);

        LoadsTheStage(scene);
        var menu = Global.inGameMenu;
        // The old tavern reference is kept so the wait below can detect that the load replaced it.
        var tavern = Global.tavern;
        menu.ShowMenu();
        // Panel 1 holds the load panel (menu.lp).
        menu.ShowPanel(1);
        Assert.True(Host.RunUntil(() => menu.lp.sgb[3].haveSaveFile, 2f));
        menu.lp.SelectBar(3);
        menu.lp.LoadSaveFile();

        // Allows up to 40 simulated seconds for the transition and the new stage. The tavern must
        // be a different, started object, which shows the globals were rebuilt.
        Assert.True(Host.RunUntil(() => Global.tavern != tavern && Global.tavern && Global.tavern.gameStarted, 40f));
        Assert.Equal("Stage_1", SceneManager.GetActiveScene().name);
        Assert.Equal(saved, restored.Select(p => p()).ToArray());
        // Opens the staff manager and the first bar's quick panel to check that the restored staff
        // member kept its name.
        Global.panel.ShowPanel(3);
        GameScene.Frames(4);
        Global.staffManager.sb[0].TransitionToQuick();
        Host.Run(1f);
        Assert.Equal(hired.aName, Global.aiQuickPanel.staffName.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void DeletingASaveInTheLobbyRemovesItsFileAndEmptiesItsBar()
    {
        // A plain GameScene is enough here, because only the lobby is under test.
        using var game = new GameScene();
        Directory.CreateDirectory(game.GamePath("Saves"));
        // Slots 1 and 4 are written straight to disk before the lobby exists, so the lobby has to
        // read them when it wakes.
        foreach (int slot in new[] { 1, 4 })
        {
            using var stream = File.Create(game.GamePath("Saves/SaveFile_" + slot + ".sav"));
            new BinaryFormatter().Serialize(stream, new SaveData { saveName = "Tavern " + slot, dateSaved = "1/2/2024 9:30 PM" });
        }
        var lp = BuildLobby(game);
        Assert.True(Host.RunUntil(() => lp.sgb[1].haveSaveFile, 2f));
        Assert.Equal("Tavern 1", lp.sgb[1].saveGameTitle.text);

        lp.SelectBar(1);
        // The delete button is active once a used slot is selected.
        Assert.True(lp.btnDelete.activeSelf);
        lp.DeleteSaveFile();
        Host.Run(0.5f);

        Assert.False(File.Exists(game.GamePath("Saves/SaveFile_1.sav")));
        Assert.False(lp.sgb[1].haveSaveFile);
        // The emptied bar switches to textObj[1], and the delete button hides.
        Assert.True(lp.sgb[1].textObj[1].activeSelf);
        Assert.False(lp.btnDelete.activeSelf);
        // Slot 4 is left untouched by deleting slot 1.
        Assert.Equal("Tavern 4", lp.sgb[4].saveGameTitle.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACorruptSlotIsRemovedWithANoticeAndTheAutosaveStillLoadsFromTheLobby()
    {
        using var scene = Open();
        // Gold 777 is set before AutoSave, so the autosave file holds it.
        Global.money.gold = 777;
        Global.autoSaveController.AutoSave();
        // Slot 5 gets a valid save. Slot 2 is then written as four arbitrary bytes that are not a
        // serialized SaveData.
        Global.saveLoadManager.SaveGame("Second", 5);
        File.WriteAllBytes(scene.GamePath("Saves/SaveFile_2.sav"), new byte[] { 1, 2, 3, 4 });

        // After the restart the lobby is built on the same game, so it reads the files written
        // above.
        GameScene.Restart();
        var lp = BuildLobby(scene);
        Assert.True(Host.RunUntil(() => lp.asgb.haveSaveFile, 2f));
        // The corrupt slot file is deleted, and the lobby notice names it.
        Assert.False(File.Exists(scene.GamePath("Saves/SaveFile_2.sav")));
        Assert.Contains("SaveFile_2.sav save file is corrupt and was removed.", Global.lobby.notificationText.text);
        Assert.False(lp.sgb[2].haveSaveFile);
        // A valid slot next to the corrupt one still reads correctly.
        Assert.Equal("Second", lp.sgb[5].saveGameTitle.text);

        LoadsTheStage(scene);
        // Bar 8 is the autosave bar, so this load restores the 777 gold.
        lp.SelectBar(8);
        lp.LoadSaveFile();
        Assert.True(Host.RunUntil(() => Global.tavern && Global.tavern.gameStarted, 40f));
        Assert.Equal(777, Global.money.gold);
        Assert.Empty(Host.errors);
    }
}
