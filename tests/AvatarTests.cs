/*
 * Drives the arena through Play's typed lines and checks the player avatars: where each client's
 * avatar spawns, how walking follows the camera's yaw with eased acceleration and a speed cap, how
 * a seat claim moves the avatar to a stand point and a leave brings it back, and how the
 * Animator's Speed float tracks motion for the owner and for a remote viewer. Each test begins
 * with Arena.Build.
 */
using UnityEngine;
using Xunit;

public class AvatarTests
{
    /// <summary>
    /// GetFloat hashes the name the way SetFloat's id was made, so this reads what the avatar last
    /// set; an unset name reads 0.
    /// </summary>
    private static float Speed(int client) => Play.Avatar(client).GetComponentInChildren<Animator>().GetFloat("Speed");

    [Fact]
    public void Job6_TheOwnerSpawnsOnItsRingSpotAndWalksAwayFromTheCamera()
    {
        Arena.Build(followCamera: false);
        Play.Lines("client=1");
        // Client 0's spot is 2 m along +x from the spawn; client 1's is about 3 m out, since 0.80²
        // + 2.89² ≈ 9.
        Play.Near(Arena.AvatarSpawn + new Vector3(2f, 0f, 0f), Play.Avatar(0).transform.position);
        Play.Near(Arena.AvatarSpawn + new Vector3(0.80f, 0f, 2.89f), Play.Avatar(1).transform.position);

        var avatar = Play.Avatar(1).transform;
        Vector3 start = avatar.position;
        Play.Lines("w x25");
        Vector3 walked = avatar.position - start;
        // With the view unturned, W walks along +z: at 45 m/s² the avatar reaches 5 m/s in about
        // 0.11 s, so 25 frames of 0.02 s cover roughly 2.5 − 0.28 ≈ 2.2 m.
        Assert.True(walked.z > 2f && Mathf.Abs(walked.x) < 1e-3f, $"walked {walked}");
        Assert.Equal(0f, avatar.position.y);
        Play.Near(Vector3.forward, avatar.forward, 1e-3f);
        // Compared to one decimal place, so Speed must sit at the 5 m/s cap.
        Assert.Equal(5f, Speed(1), 1);

        // Seen from client 0, client 1's Speed follows its replicated motion.
        Play.Lines("client=0", "x20");
        Assert.Equal(0f, Speed(1), 1);
        // 0.06 m per 0.02 s frame is 3 m/s, which is what the remote Speed must report.
        for (int i = 0; i < 20; i++) { avatar.position += new Vector3(0.06f, 0f, 0f); Play.Lines(""); }
        Assert.Equal(3f, Speed(1), 1);
    }

    [Fact]
    public void WalkingIsCameraRelativeEasedAndCappedOnTheDiagonal()
    {
        Arena.Build(followCamera: false);
        var avatar = Play.Avatar(0).transform;
        // 500 px at 0.18 deg/px turns the view 90 degrees right: W now walks along +x, D along -z.
        Play.Lines("look=500,0", "");
        Vector3 start = avatar.position;
        Play.Lines("w x10");
        // After the turn, W moves x and leaves z unchanged.
        Assert.True(avatar.position.x - start.x > 0.5f && Mathf.Abs(avatar.position.z - start.z) < 1e-3f);
        start = avatar.position;
        Play.Lines("d", "d x10");
        Assert.True(start.z - avatar.position.z > 0.5f);

        // Easing: 45 m/s² up from rest, 60 m/s² down on release.
        Arena.Build(followCamera: false);
        avatar = Play.Avatar(0).transform;
        Vector3 p0 = avatar.position;
        Play.Lines("w");
        // From rest, one frame raises speed to 45 × 0.02 = 0.9 m/s and moves 0.9 × 0.02 = 0.018 m,
        // so the new speed is applied before the step.
        Assert.Equal(45f * 0.02f * 0.02f, (avatar.position - p0).magnitude, 4);
        Play.Lines("w x20");
        p0 = avatar.position;
        Play.Lines("");
        // Twenty-one W frames reach the 5 m/s cap; one released frame drops speed to 5 − 1.2 = 3.8
        // m/s, a step of 0.076 m.
        Assert.Equal((5f - 60f * 0.02f) * 0.02f, (avatar.position - p0).magnitude, 4);

        // The diagonal is capped at full speed.
        Play.Lines("w d x20");
        p0 = avatar.position;
        Play.Lines("w d");
        // W and D together would give 5√2 ≈ 7.07 m/s uncapped; the step stays at 0.1 m, which is 5
        // m/s.
        Assert.Equal(5f * 0.02f, (avatar.position - p0).magnitude, 4);
    }

    [Fact]
    public void Job7_ASeatedAvatarStandsAtItsStandPointAndReturnsWhereItStood()
    {
        Arena.Build(followCamera: false);
        var avatar = Play.Avatar(0);
        Vector3 stood = avatar.transform.position;
        Play.Lines("e", "w x10");
        Assert.True(avatar.IsSeatedLocal);
        // E seats client 0 in Left and places its avatar on StandPoint_0; the W frames that follow
        // don't move it.
        Play.Near(GameObject.Find("StandPoint_0").transform.position, avatar.transform.position);

        // Back 0.2 m up in the frame after Q, less that frame's first fall of 8 mm.
        Play.Lines("q", "");
        Play.Near(stood + new Vector3(0f, 0.192f, 0f), avatar.transform.position, 1e-4f);
        Play.Lines("x20");
        // Twenty frames are enough to fall the 0.2 m back to where it stood.
        Play.Near(stood, avatar.transform.position);
    }

    [Fact]
    public void Job8_AClientThatIsNotTheServerTeleportsItsOwnAvatar()
    {
        Arena.Build(followCamera: false);
        // Client 0 takes Left, then client 1 takes Right; the empty line runs a frame before the
        // check.
        Play.Lines("e", "client=1", "e", "");
        Assert.True(Play.Avatar(1).IsSeatedLocal);
        Play.Near(GameObject.Find("StandPoint_1").transform.position, Play.Avatar(1).transform.position);
    }
}
