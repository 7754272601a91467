using Jankenbots.Prototype;
using UnityEngine;
using Xunit;

// The stand-ins hold static state (the scene, the devices, the network): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Typed lines for the arena that example/ builds, and what the tests read of it.</summary>
internal static class Play
{
    public static void Lines(params string[] lines)
    {
        foreach (var line in lines) Arena.Step(line);
    }

    public static Transform Bot => GameObject.Find("Bot").transform;
    public static Rigidbody Body => GameObject.Find("Bot").GetComponent<Rigidbody>();
    public static SeatManager Seats => GameObject.Find("Bot").GetComponent<SeatManager>();
    public static PlayerAvatar Avatar(int client) => GameObject.Find($"Avatar_{client}").GetComponent<PlayerAvatar>();
    public static string Hud => string.Join(" | ", GUI.Drawn);

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
}
