/*
 * Covers level-ups and perk training in a training room, and resting in a staff room, including
 * its single mood change and a player-directed drop back into the room. The local Open sets gold,
 * reputation, a distant money goal, rarities 3 to 5 and one zone before Start. Each test then
 * builds that zone's room and hires a handyman through the StaffTests helpers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StaffCareTests
{
    /// <summary>
    /// Two zone indices and the handyman job index used by StaffTests.HireAndPlace.
    /// </summary>
    const int StaffRoom = 3, TrainingRoom = 13, Handyman = 2;

    [Fact]
    public void AStaffMemberLevelsUpAt100ExpAndTrainsOnlyAPerkTheLevelAllows()
    {
        using var scene = new LevelScene();
        // Only perk 2 is trainable, and it is set before Open calls Start.
        scene.level.trainablePerks[2] = true;
        Open(scene, TrainingRoom);
        var cubicle = RoomTests.BuildRoom(scene, TrainingRoom).roomFurniture[0].GetComponent<TrainingCubicle>();
        var handyman = StaffTests.HireAndPlace(Handyman);
        var ais = handyman.ais;
        // At 99.9 exp the level-up at 100 raises the level to 2 and leaves exp under 100.
        ais.exp = 99.9f;
        Assert.True(Host.RunUntil(() => ais.level == 2, 180f));
        Assert.True(ais.exp < 100f);

        Global.panel.ShowPanel(3);
        GameScene.Frames(4);
        Global.staffManager.sb[0].TransitionToQuick();
        Host.Run(1f);
        var quick = Global.aiQuickPanel;
        quick.ShowHistoryOrTrainingPanel(1);
        Host.Run(2f);
        // Exactly one perk bar is active, and it offers perk 2.
        var bar = Assert.Single(quick.perkBars, b => b.gameObject.activeSelf);
        Assert.Equal(2, bar.perkRef);
        bar.ClickTrain();
        Assert.True(ais.trainForPerk);
        Assert.True(Host.RunUntil(() => cubicle.boardDecal.gameObject.activeSelf, 30f));
        // While training, the cubicle board shows perk 2's cubicle decal material. After that the
        // perk is learned and trainForPerk clears.
        Assert.Same(Global.staff.staffPerkData.perks[2].cubicleDecal, cubicle.boardDecal.Material);
        Assert.True(Host.RunUntil(() => ais.perks[2], 60f));
        Assert.False(ais.trainForPerk);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ATiredStaffMemberRestsAtTheStaffRoomAndItsMoodMovesByTheToleranceCurveOnce()
    {
        using var scene = Open(new LevelScene(), StaffRoom);
        var room = RoomTests.BuildRoom(scene, StaffRoom);
        var handyman = StaffTests.HireAndPlace(Handyman);
        Global.policy.handymanTolerance = 25f; // the stage's curve gives a rest +10 at this tolerance
        handyman.happiness = 50f;
        handyman.tiredness = 30f;
        Assert.True(Host.RunUntil(() => handyman.aState == "Resting at a couch.", 60f));
        // Happiness goes from 50 up by 10 times the difficulty's tolerance buff. For example, a
        // buff of 1 gives 60.
        Assert.Equal(50f + 10f * Global.difficulty.toleranceBuff[Global.currentDifficulty], handyman.happiness, 3);
        Assert.True(Host.RunUntil(() => handyman.tiredness == 0f, 30f));
        Assert.True(Host.RunUntil(() => handyman.aState == "Leaving staff room.", 30f));

        // Right-clicks the body to pick the handyman up and drops it on the room's centre, where
        // it should rest again.
        LevelScene.Point(handyman.transform.position + new Vector3(0f, 0.9f, 0f));
        LevelScene.ClickMouse(1);
        var moved = Global.staff.currentAI;
        LevelScene.Point(room.centralPos);
        Host.Run(1f);
        LevelScene.ClickMouse(0);
        Assert.True(Host.RunUntil(() => moved.aState == "Resting at a couch.", 30f));
        Assert.Empty(Host.errors);
    }

    static LevelScene Open(LevelScene scene, int zone)
    {
        scene.level.levelStartingGold = 5000;
        scene.level.levelStartingReputation = 100;
        scene.level.isWinMoney = true;
        scene.level.winMoney = 1000000;
        scene.level.maidenRarityMin = scene.level.bartenderRarityMin = scene.level.handymanRarityMin = scene.level.clerkRarityMin = 3;
        scene.level.maidenRarityMax = scene.level.bartenderRarityMax = scene.level.handymanRarityMax = scene.level.clerkRarityMax = 5;
        scene.level.availableZones[zone] = true;
        scene.Start();
        return scene;
    }
}
