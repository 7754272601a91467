/*
 * Checks SeatManager's two seats: a claim takes the first free seat, a client holds at most one,
 * and leaving or disconnecting frees it. The HUD shows the local seat, both pilots, a Claim or
 * Leave button and the controls for that role. Input comes through Play's typed lines, which
 * switch the local client, press keys, click or drop a client. It also comes from calling the RPCs
 * directly with a chosen sender id.
 */
using Jankenbots.Prototype;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using static Jankenbots.Prototype.SeatManager;

public class SeatTests
{
    [Fact]
    public void Job3_ClientsClaimTheFirstFreeSeatLeaveItAndLoseItOnDisconnect()
    {
        Arena.Build(followCamera: false);
        var seats = Play.Seats;

        Play.Lines("e", "client=1", "e");
        Assert.Equal(0ul, seats.PilotOf(Seat.Left));
        Assert.Equal(1ul, seats.PilotOf(Seat.Right));

        // With both seats taken, client 2's E changes nothing, and its Q, with no seat held, frees
        // nothing.
        Play.Lines("client=2", "e", "", "q");
        Assert.Equal(0ul, seats.PilotOf(Seat.Left));
        Assert.Equal(1ul, seats.PilotOf(Seat.Right));

        Play.Lines("client=0", "q");
        Assert.Equal(NoPilot, seats.PilotOf(Seat.Left));

        // The click lands inside the HUD button's rectangle, where GUI.Button's range includes the
        // left and top edges and excludes the right and bottom; as Claim it takes the free Left
        // seat.
        Play.Lines("client=2", "click=227,330");
        Assert.Equal(2ul, seats.PilotOf(Seat.Left));
        // The same spot now holds Leave, so a second click frees Left.
        Play.Lines("", "click=227,330");
        Assert.Equal(NoPilot, seats.PilotOf(Seat.Left));

        // Dropping client 1 frees the seat it held.
        Play.Lines("drop=1");
        Assert.Equal(NoPilot, seats.PilotOf(Seat.Right));
    }

    [Fact]
    public void SeatRules()
    {
        Arena.Build(followCamera: false);
        var seats = Play.Seats;
        // Builds the RPC parameters a call from that client would carry, so the seat rules can be
        // exercised without input.
        RpcParams From(ulong client) => new RpcParams { Receive = new RpcReceiveParams { SenderClientId = client } };

        // One seat a client: a second claim keeps the first seat and leaves Right free.
        seats.ClaimSeatRpc(From(4));
        seats.ClaimSeatRpc(From(4));
        Assert.Equal(4ul, seats.PilotOf(Seat.Left));
        Assert.Equal(NoPilot, seats.PilotOf(Seat.Right));
        // A free seat doesn't count as owned by NoPilot.
        Assert.False(seats.OwnsSeat(Seat.Right, NoPilot));

        // Leaving with no seat changes nothing.
        seats.ReleaseSeatRpc(From(5));
        Assert.Equal(4ul, seats.PilotOf(Seat.Left));

        // Once the SeatManager has despawned, a disconnect no longer frees the seat.
        GameObject.Find("Bot").GetComponent<NetworkObject>().Despawn();
        // Despawned, the manager no longer reacts to the disconnect, and client 4 stays listed in
        // Left.
        NetworkManager.Singleton.DisconnectClient(4);
        Assert.Equal(4ul, seats.PilotOf(Seat.Left));
    }

    [Fact]
    public void Job4_HudShowsTheLocalSeatBothPilotsTheButtonAndTheControlsForTheRole()
    {
        Arena.Build(followCamera: false);
        Play.Lines("");
        // Play.Hud joins each frame's drawn GUI text with " | "; button text appears in brackets.
        Assert.Equal("JANKENBOTS · seat | You hold: none (spectator) | Left: free   Right: free | [Claim] | Controls"
            + " | WASD move · Mouse look · Scroll zoom | E claim tread · V camera · Esc free cursor", Play.Hud);

        Play.Lines("client=3", "e", "");
        Assert.Equal("JANKENBOTS · seat | You hold: Left | Left: #3   Right: free | [Leave] | Controls"
            + " | W throttle · LShift pivot · A/D lean | Q leave · V camera · turn: differ vs teammate", Play.Hud);

        Play.Lines("client=0");
        // After switching back to client 0, the HUD shows client 0's spectator view while #3 still
        // holds Left.
        Assert.Contains("You hold: none (spectator) | Left: #3   Right: free | [Claim]", Play.Hud);
    }
}
