using System.Linq;
using UnityEngine;
using Xunit;

public class GuestTests
{
    [Fact]
    public void OpeningTheTavernSendsInALocalGuestWhoIsCountedAndLogsItsArrival()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.attLocalGuests[6] = scene.level.attLocalGuests[9] = true;
        scene.level.spaProbability = 0f;
        scene.Start();
        TavernRoundTests.HoldSignboardUntilOpen(scene);
        GameScene.Frames(2);

        var guest = Global.guest.guestList.Single();
        Assert.Equal(AI_guest.AIClass.localGuest, guest.GetComponent<AI_guest>().aiClass);
        Assert.True(guest.wantsBuy);
        Assert.True(guest.wantsRange);
        Assert.Equal(1, Global.statistics.visitors);
        Assert.Equal(1, Global.feedback.guestAtTavern);
        var first = guest.history.First();
        Assert.Equal(History.Type.GeneralGuestResponse, first.type);
        Assert.Equal(guest.happiness.ToString("F0"), first.info[0]);
        Assert.Empty(Host.errors);
    }
}
