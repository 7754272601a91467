/*
 * Checks how the two treads push the Bot's Rigidbody. Each seated pilot's W throttles its own
 * tread, and unequal thrust yaws the body while equal thrust drives it straight. Shift plants a
 * tread in a pivot that overrides throttle and lean, and A/D or the arrow keys roll the bot. Only
 * a seated pilot's input counts. Expected velocities follow from a 300 kg body and 1200 N a tread
 * at full cruise.
 */
using Jankenbots.Prototype;
using UnityEngine;
using Xunit;

public class TreadTests
{
    /// <summary>
    /// With Unity's y-up axes, a positive yaw rate turns the forward vector toward +x, a right
    /// turn.
    /// </summary>
    private static float YawRate => Play.Body.angularVelocity.y;

    [Fact]
    public void Job5_PilotThrottleDrivesTheBotAndUnequalTreadsTurnIt()
    {
        Arena.Build(followCamera: false);
        Play.Lines("e", "w x20");
        Assert.True(Vector3.Dot(Play.Body.velocity, Play.Bot.forward) > 1f);
        // Only the Left tread pushes, off the centre line, so the Bot yaws right.
        Assert.True(Play.Bot.forward.x > 0.1f, "Left alone turns right");
        float rate = YawRate;
        Play.Lines("w x5");
        Assert.True(YawRate > rate, "the yaw grows ever faster");

        // Right joins while Left's throttle stands: both push along the forward, and the turn rate holds.
        Play.Lines("client=1", "e", "w");
        rate = YawRate;
        Vector3 forward = Play.Bot.forward, velocity = Play.Body.velocity;
        Play.Lines("w");
        // Both treads at 1200 N give 2400 N on 300 kg, 8 m/s², so one 0.02 s frame adds 0.16 m/s
        // along forward.
        Play.Near(velocity + forward * (2400f / 300f * Time.deltaTime), Play.Body.velocity, 1e-4f);
        // Equal thrust adds no yaw torque, so the turn rate carries over unchanged.
        Assert.Equal(rate, YawRate, 4);

        // Right throttling alone turns the Bot left.
        Play.Lines("client=0", "q", "client=1", "w x50");
        Assert.True(YawRate < rate);
    }

    [Fact]
    public void EqualThrottleGoesStraight()
    {
        Arena.Build(followCamera: false);
        Play.Lines("e", "client=1", "e", "client=0", "w", "client=1 w");
        // Clears the motion left from the claim frames so that only the equal throttle acts from
        // here on.
        Play.Body.angularVelocity = Vector3.zero;
        Play.Body.velocity = Vector3.zero;
        Play.Bot.rotation = Quaternion.identity;
        Play.Lines("w x50");
        Play.Near(Vector3.forward, Play.Bot.forward, 1e-4f);
        Assert.True(Play.Body.velocity.z > 1f);
    }

    [Fact]
    public void PivotPlantsTheTreadAndOverridesThrottleAndLean()
    {
        // Rebuilds the arena, drives Left for 30 frames, holds the given keys for 10 frames, then
        // reads the velocity at the Left tread.
        Vector3 Pivot(string keys)
        {
            Arena.Build(followCamera: false);
            Play.Lines("e", "w x30", keys + " x10");
            return Play.Body.GetPointVelocity(GameObject.Find("Tread_L").transform.position);
        }
        Arena.Build(followCamera: false);
        Play.Lines("e", "w x30");
        float moving = Play.Body.GetPointVelocity(GameObject.Find("Tread_L").transform.position).magnitude;
        float spin = Play.Body.angularVelocity.magnitude;

        Vector3 planted = Pivot("lshift");
        // A planted tread's point moves less than a tenth as fast as it did while driving, and the
        // spin slows.
        Assert.True(planted.magnitude < moving * 0.1f);
        Assert.True(Play.Body.angularVelocity.magnitude < spin);
        // Right Shift with W and D leaves the Left tread exactly as Left Shift alone does.
        Play.Near(planted, Pivot("rshift w d"), 1e-5f);
    }

    [Fact]
    public void LeanRollsTheBotAboutTheTreadsForwardAxis()
    {
        Arena.Build(followCamera: false);
        Play.Lines("e", "a x10");
        // Lean A tips up toward +x without turning forward.
        Assert.True(Play.Bot.up.x > 0.01f);
        Play.Near(Vector3.forward, Play.Bot.forward, 1e-4f);

        Arena.Build(followCamera: false);
        Play.Lines("e", "right x10");
        // The right arrow leans the other way.
        Assert.True(Play.Bot.up.x < -0.01f);
    }

    [Fact]
    public void OnlyTheSeatedPilotDrivesAndAFreedSeatStopsItsTread()
    {
        Arena.Build(followCamera: false);
        Play.Lines("w x20", "client=1", "e", "client=0", "w x20");
        // Client 0 isn't seated and client 1 holds Left but doesn't press W, so no force reaches
        // the body at all.
        Assert.Equal(Vector3.zero, Play.Body.velocity);

        // A pilot leaves with the throttle held: the intent is cleared, not inherited by the next pilot.
        Play.Lines("client=0", "e", "w x10", "w q");
        Vector3 left = Play.Body.velocity;
        float spin = YawRate;
        Play.Lines("x5", "client=2", "e", "x5");
        // Both the velocity and the yaw rate stay as they were when the pilot left, so the new
        // pilot gets no leftover throttle.
        Play.Near(left, Play.Body.velocity, 1e-4f);
        Assert.Equal(spin, YawRate, 4);
    }

    [Fact]
    public void DebugAutoDrivePushesAtFullCruiseWithNobodySeated()
    {
        Arena.Build(followCamera: false);
        GameObject.Find("Tread_R").GetComponent<TreadPart>().debugAutoDriveFull = true;
        Play.Lines("x10");
        // 1200 N on 300 kg for 0.2 s.
        Assert.Equal(0.8f, Play.Body.velocity.magnitude, 2);
        Assert.True(YawRate < 0f, "Right alone turns left");
    }
}
