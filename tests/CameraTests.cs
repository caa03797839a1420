/*
 * Level tests of the camera controller and the game speed controls, driven through the stubbed
 * Input. Keys and scroll pan, rotate, zoom and recentre the rig, and the mouse at a screen edge
 * pans it; each pan is checked against the camera bounds set on the level. The last test places
 * and demolishes a standing clock to show that the speed buttons work only while one stands. Press
 * and ClickAt hold a key or mouse button for one frame and then release it.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// Item number handed to ItemTests.PlaceItem for the standing clock.
    /// </summary>
    const int StandingClock = 15;

    [Fact]
    public void TheCameraPansWithinTheLevelRotatesZoomsAndCentres()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.level.camXmin = -5f;
        scene.level.camXmax = 5f;
        scene.level.camZmin = -5f;
        scene.level.camZmax = 5f;
        scene.Start();
        var controller = Global.controller;
        // The mouse is kept at 960,540 so the screen-edge pan leaves the rig alone and only W
        // moves it.
        Input.mousePosition = new Vector3(960f, 540f, 0f);

        Input.SetKey(KeyCode.W, true);
        Host.Run(1f);
        Input.SetKey(KeyCode.W, false);
        // A second of W stops the rig at the corner x = camXmax 5, z = camZmin -5, so both axes
        // are clamped to the bounds.
        Assert.Equal(new Vector3(5f, 0f, -5f), controller.camRig.position);

        Press(KeyCode.Q);
        Host.Run(1f);
        // One frame of Q turns the rig to a yaw of 90 degrees within a second, checked to two
        // decimals.
        Assert.Equal(90f, controller.camRig.eulerAngles.y, 2);

        Input.SetScroll(new Vector2(0f, 1f));
        Host.Run(1.5f);
        // One scroll step up reaches zoom level 0: field of view 30, the camera within 0.01 of
        // p_transform[0], zoom box 0 active and box 1 inactive.
        Assert.Equal(0, controller.zoomLevel);
        Assert.Equal(30f, scene.cam.fieldOfView);
        Assert.True(Vector3.Distance(controller.p_transform[0].position, scene.cam.transform.position) < 0.01f);
        Assert.Equal(controller.zoomNavigation.activeColor, controller.zoomNavigation.levelBox[0].color);
        Assert.Equal(controller.zoomNavigation.inactiveColor, controller.zoomNavigation.levelBox[1].color);

        Press(KeyCode.Home);
        Host.Run(1f);
        // Home brings the rig back to within 0.5 of the origin on x and z.
        Assert.True(new Vector2(controller.camRig.position.x, controller.camRig.position.z).magnitude < 0.5f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheScreenEdgePansTheCameraOnlyAsFarAsTheLevelsBounds()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        // Asymmetric bounds make each end position show which bound each axis stopped at.
        scene.level.camXmin = -3f;
        scene.level.camXmax = 7f;
        scene.level.camZmin = -4f;
        scene.level.camZmax = 6f;
        scene.Start();

        Input.mousePosition = new Vector3(Screen.width - 1, 540f, 0f);
        Host.Run(2f);
        // The right edge drives the rig to the minimum corner, x -3 and z -4; the left edge below
        // drives it to the maximum corner, x 7 and z 6.
        Assert.Equal(new Vector3(-3f, 0f, -4f), Global.controller.camRig.position);
        Input.mousePosition = new Vector3(0f, 540f, 0f);
        Host.Run(2f);
        Assert.Equal(new Vector3(7f, 0f, 6f), Global.controller.camRig.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void GameSpeedIsLockedUntilAStandingClockStands()
    {
        using var scene = new LevelScene();
        scene.level.levelStartingReputation = 100;
        scene.Start();
        // With no standing clock placed, a click at 1820,60 leaves timeScale at 1.
        ClickAt(1820f, 60f);
        Assert.Equal(1f, Time.timeScale);

        int gold = Global.money.gold;
        var clock = ItemTests.PlaceItem(StandingClock, scene.grid[2, 2]);
        // Placing the clock costs 1600 gold.
        Assert.Equal(gold - 1600, Global.money.gold);
        ClickAt(1820f, 60f);
        // With the clock standing, 1820,60 sets 4x speed and 1700,60 pauses.
        Assert.Equal(4f, Time.timeScale);
        ClickAt(1700f, 60f);
        Assert.Equal(0f, Time.timeScale);
        float gameTime = Time.time;
        int frames = Time.frameCount;
        // Host time runs on while paused: at least 300 frames pass, but Time.time stays where it
        // was.
        Host.Run(300f, 1f);
        Assert.Equal(gameTime, Time.time);
        Assert.True(Time.frameCount >= frames + 300);

        ItemTests.ClickItem(clock);
        Global.quickPanelController.DemolishItem();
        GameScene.Frames(2);
        // clock == null uses Unity's destroyed-object equality, so it holds once the demolished
        // clock is destroyed.
        Assert.True(clock == null);
        // Demolishing refunds 1120, seven tenths of the 1600 price.
        Assert.Equal(gold - 1600 + 1120, Global.money.gold);
        // With the clock gone, speed is back at 1 and the pause click at 1700,60 has no effect.
        Assert.Equal(1f, Time.timeScale);
        ClickAt(1700f, 60f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.errors);
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        // The key is held for one frame so the controller sees it down, then released.
        GameScene.Frames(1);
        Input.SetKey(key, false);
    }

    static void ClickAt(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        // The button is down for one frame and up for the next, so a click that fires on release
        // also registers before the caller's asserts.
        Input.SetMouseButton(0, true);
        GameScene.Frames(1);
        Input.SetMouseButton(0, false);
        GameScene.Frames(1);
    }
}
