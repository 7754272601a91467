/*
 * Checks scene setup: EventSystemEnsurer leaves exactly one EventSystem, with an
 * InputSystemUIInputModule, and logs when it makes one. FollowCamera holds a fixed world offset
 * from its target and finds that target by assignment, by name or through SeatManager. It eases
 * its position toward the target and turns at a capped rate.
 */
using System;
using System.IO;
using Jankenbots.Prototype;
using LowPolyCharacterCollection3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using Xunit;

public class SceneTests
{
    [Fact]
    public void Job1_StartCreatesOneEventSystemWithTheInputSystemModuleAndLogsIt()
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured to read the ensurer's log; the finally restores stdout even
        // if Build throws.
        Console.SetOut(log);
        try { Arena.Build(followCamera: false); }
        finally { Console.SetOut(stdout); }

        var found = UnityEngine.Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
        Assert.Single(found);
        Assert.NotNull(found[0].GetComponent<InputSystemUIInputModule>());
        Assert.Contains("[EventSystemEnsurer] No EventSystem found", log.ToString());

        // A second ensurer finds the existing EventSystem and adds none.
        new GameObject("Second UI").AddComponent<EventSystemEnsurer>();
        Assert.Single(UnityEngine.Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None));
    }

    [Fact]
    public void Job2_FollowCameraSitsAtTheWorldOffsetLookingAtTheBotWithALevelHorizon()
    {
        Arena.Build(followCamera: true);
        Play.Lines("x5");

        var cam = Camera.main.transform;
        // The offset is (0, 8, −12) from the bot, aimed 1 m above it; right.y = 0 means no roll.
        Play.Near(Play.Bot.position + new Vector3(0f, 8f, -12f), cam.position);
        Play.Near((Play.Bot.position + Vector3.up - cam.position).normalized, cam.forward);
        Assert.Equal(0f, cam.right.y, 4);
    }

    [Fact]
    public void FollowCameraFindsItsTargetAsAssignedThenByNameThenBySeatManager()
    {
        Arena.Build(followCamera: true);
        Camera.main.GetComponent<FollowCamera>().target = GameObject.Find("StandPoint_1").transform;
        Play.Lines("");
        // The assigned target wins: the camera at (3, 8, −12) puts StandPoint_1 at (3, 0, 0) under
        // the same offset.
        Play.Near(new Vector3(3f, 8f, -12f), Camera.main.transform.position);

        Arena.Build(followCamera: true);
        Play.Bot.gameObject.name = "Chassis";
        // Renamed, the bot can't be found by name; the camera still follows it, at (5, 0, 5) + (0,
        // 8, −12) = (5, 8, −7).
        GameObject.Find("Chassis").transform.position = new Vector3(5f, 0f, 5f);
        Play.Lines("");
        Play.Near(new Vector3(5f, 8f, -7f), Camera.main.transform.position);
    }

    [Fact]
    public void FollowCameraEasesAfterTheBotAndTurnsAtALimitedRate()
    {
        Arena.Build(followCamera: true);
        Play.Lines("");
        var cam = Camera.main.transform;
        Quaternion before = cam.rotation;
        Play.Bot.position = new Vector3(20f, 0f, 0f);
        Play.Lines("");

        Assert.InRange(cam.position.x, 0.1f, 10f);
        // One frame after the bot jumps 20 m, the camera has moved only part way and turned about
        // 3.6 degrees, roughly 180 degrees a second at 0.02 s a frame.
        Assert.InRange(Quaternion.Angle(before, cam.rotation), 3.5f, 3.61f);
        Play.Lines("x200");
        // After 200 more frames it has settled to within 5 cm of the offset position.
        Play.Near(new Vector3(20f, 8f, -12f), cam.position, 0.05f);
    }
}
