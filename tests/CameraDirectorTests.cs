/*
 * Checks the director that picks which Cinemachine virtual camera is live on the main camera:
 * avatar follow, robot follow, a view from the local stand point and a cinematic orbit, cycled
 * with V and switched by taking or leaving a seat. Positions are measured from a look point 1.2 m
 * above the target. Other checks cover the cursor lock each view wants, when mouse look turns the
 * view, and the zoom and pitch limits.
 */
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class CameraDirectorTests
{
    /// <summary>
    /// The name of the virtual camera the CinemachineBrain on the main camera reports as live.
    /// </summary>
    private static string Live => Camera.main.GetComponent<CinemachineBrain>().ActiveVirtualCamera.name;
    /// <summary>
    /// Positive when looking down: forward.y = −0.5 gives 30 degrees.
    /// </summary>
    private static float Pitch(Transform t) => -System.MathF.Asin(t.forward.y) * Mathf.Rad2Deg;
    private static Vector3 LookPoint(Transform target) => target.position + new Vector3(0f, 1.2f, 0f);

    [Fact]
    public void Job9_TheDirectorFollowsTheAvatarOrTheRobotAndVCyclesItsFourCameras()
    {
        Arena.Build(followCamera: false);
        Play.Lines("");
        var main = Camera.main.transform;
        var avatar = Play.Avatar(0).transform;
        Assert.Equal("CM_AvatarFollow", Live);
        // Avatar follow starts 8 m from its look point and locks and hides the cursor.
        Assert.Equal(8f, (main.position - LookPoint(avatar)).magnitude, 3);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));

        Play.Lines("v");
        Assert.Equal("CM_RobotFollow", Live);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        // Robot follow sits twice as far out, at 16 m, and frees the cursor.
        Assert.Equal(16f, (main.position - LookPoint(Play.Bot)).magnitude, 3);
        Play.Lines("", "v");
        Assert.Equal("CM_StandView", Live);
        Play.Near(GameObject.Find("StandPoint_0").transform.position + new Vector3(0f, 1.5f, 0f), main.position);
        // The stand view sits 1.5 m above StandPoint_0 and looks at the robot's look point.
        Play.Near((LookPoint(Play.Bot) - main.position).normalized, main.forward);
        Play.Lines("", "v");
        Assert.Equal("CM_CinematicOrbit", Live);
        Vector3 off = main.position - LookPoint(Play.Bot);
        Assert.Equal(10f, off.y, 3);
        // The orbit stays 10 m above and 22 m out horizontally from the look point, about 24.2 m
        // in all.
        Assert.Equal(22f, System.MathF.Sqrt(off.x * off.x + off.z * off.z), 3);
        Play.Near((LookPoint(Play.Bot) - main.position).normalized, main.forward);
        // Compass bearing, in degrees, of the direction from the camera to the look point.
        float angle = Mathf.Rad2Deg * System.MathF.Atan2(-off.x, -off.z);
        Play.Lines("x50");
        off = main.position - LookPoint(Play.Bot);
        // Fifty frames of 0.02 s, one second, advance the orbit by 16 degrees.
        Assert.Equal(angle + 16f, Mathf.Rad2Deg * System.MathF.Atan2(-off.x, -off.z), 2);
        // A fourth V wraps the cycle back to avatar follow.
        Play.Lines("v");
        Assert.Equal("CM_AvatarFollow", Live);

        // Taking a seat follows the robot, once the avatar has seen it; leaving goes back to the avatar.
        Play.Lines("e x3");
        Assert.Equal("CM_RobotFollow", Live);
        Play.Lines("q x3");
        Assert.Equal("CM_AvatarFollow", Live);
    }

    [Fact]
    public void AVChoiceHoldsUntilTheSeatChanges()
    {
        Arena.Build(followCamera: false);
        // Two V presses reach the stand view, and ten idle frames don't change it.
        Play.Lines("v", "", "v", "x10");
        Assert.Equal("CM_StandView", Live);
        Play.Lines("e x3");
        Assert.Equal("CM_RobotFollow", Live);
        // After the seat change moved to robot follow, V steps on to the stand view, and that
        // choice holds.
        Play.Lines("v", "x10");
        Assert.Equal("CM_StandView", Live);
    }

    [Fact]
    public void EscFreesTheAvatarCursorAndMouseLookNeedsALockOrTheRightButton()
    {
        Arena.Build(followCamera: false);
        Play.Lines("");
        var main = Camera.main.transform;
        Vector3 before = main.position;
        Play.Lines("esc");
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        // With the cursor freed by Esc, a 100 px look doesn't move the avatar camera.
        Play.Lines("look=100,0");
        Play.Near(before, main.position);
        Play.Lines("esc");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Play.Lines("look=100,0");
        Assert.True((before - main.position).magnitude > 1f);

        Play.Lines("v", "look=100,0");
        before = main.position;
        Play.Lines("look=100,0");
        // In robot follow the cursor is free, so a plain look is ignored; holding the right button
        // enables it.
        Play.Near(before, main.position);
        Play.Lines("rmb look=100,0");
        Assert.True((before - main.position).magnitude > 1f);
    }

    [Fact]
    public void ZoomAndPitchStayWithinTheirLimits()
    {
        Arena.Build(followCamera: false);
        var main = Camera.main.transform;
        var avatar = Play.Avatar(0).transform;
        Play.Lines("scroll=1");
        // One scroll notch from the default 8 m brings the camera to 4 m; more notches stop at 3
        // m.
        Assert.Equal(4f, (main.position - LookPoint(avatar)).magnitude, 3);
        Play.Lines("scroll=1 x5");
        Assert.Equal(3f, (main.position - LookPoint(avatar)).magnitude, 3);
        Play.Lines("scroll=-1 x30");
        // Scrolling out stops at 80 m.
        Assert.Equal(80f, (main.position - LookPoint(avatar)).magnitude, 2);

        Play.Lines("look=0,-1000");
        // Pitch stops at 78 degrees down and 8 degrees up, however far the mouse goes.
        Assert.Equal(78f, Pitch(main), 2);
        Play.Lines("look=0,1000");
        Assert.Equal(-8f, Pitch(main), 2);
    }
}
