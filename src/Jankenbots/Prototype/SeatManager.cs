using Unity.Netcode;
using UnityEngine;

namespace Jankenbots.Prototype
{
    /// <summary>
    /// Networked seat assignment for one Janken 8-Wheeler. There are two seats — Left and
    /// Right. A pilot may hold ONE seat at a time; the rest are spectators.
    ///
    /// The server is the sole authority: it decides who owns which seat, and it pushes the
    /// assignment to every client via two NetworkVariables, so every screen shows the same
    /// team state without relying on Rpcs arriving in order. The per-tread scripts
    /// (TreadPart) and the local UI both read this component to learn the current mapping.
    /// </summary>
    [RequireComponent(typeof(NetworkObject))]
    public class SeatManager : NetworkBehaviour
    {
        public enum Seat { Left, Right }

        /// <summary>Sentinel clientId meaning "this seat is unclaimed".</summary>
        public const ulong NoPilot = ulong.MaxValue;

        public readonly NetworkVariable<ulong> LeftPilot =
            new NetworkVariable<ulong>(NoPilot, NetworkVariableReadPermission.Everyone,
                NetworkVariableWritePermission.Server);
        public readonly NetworkVariable<ulong> RightPilot =
            new NetworkVariable<ulong>(NoPilot, NetworkVariableReadPermission.Everyone,
                NetworkVariableWritePermission.Server);

        public override void OnNetworkSpawn()
        {
            // Release a seat the instant its pilot drops — otherwise a vanished player would
            // hold a seat forever and lock the team at a crew of one.
            if (IsServer)
                NetworkManager.Singleton.OnClientDisconnectCallback += HandleClientDisconnect;
        }

        public override void OnNetworkDespawn()
        {
            // Despawn can run during shutdown after the NetworkManager singleton is gone, so the
            // null check keeps the unsubscribe from throwing.
            if (IsServer && NetworkManager.Singleton != null)
                NetworkManager.Singleton.OnClientDisconnectCallback -= HandleClientDisconnect;
        }

        private void HandleClientDisconnect(ulong clientId)
        {
            // Both seats are checked independently; the claim logic never lets one client hold
            // both, but clearing each keeps the release complete either way.
            if (LeftPilot.Value == clientId) LeftPilot.Value = NoPilot;
            if (RightPilot.Value == clientId) RightPilot.Value = NoPilot;
        }

        // ---------------------------------------------------------- Seat claim / release

        // Called by the LOCAL client through click-to-claim. Any client may ask; the server
        // hands the first free seat (Left before Right) to the sender.
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void ClaimSeatRpc(RpcParams rpcParams = default)
        {
            // The seat goes to the sender id the server receives, not to any value the caller
            // passes, so a client can only claim for itself.
            ulong client = rpcParams.Receive.SenderClientId;

            // Already in a seat → no-op (idempotent under a spammed click).
            if (LeftPilot.Value == client || RightPilot.Value == client) return;

            // Left is filled before Right, so a lone pilot always lands on the Left seat.
            if (LeftPilot.Value == NoPilot)
            {
                LeftPilot.Value = client;
            }
            else if (RightPilot.Value == NoPilot)
            {
                RightPilot.Value = client;
            }
            // Both seats taken: silently ignore.
        }

        // Stop piloting without disconnecting — the player stays in the lobby as a spectator.
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void ReleaseSeatRpc(RpcParams rpcParams = default)
        {
            ulong client = rpcParams.Receive.SenderClientId;

            // Releasing when holding no seat changes nothing, so repeated Leave clicks are
            // harmless.
            if (LeftPilot.Value == client) LeftPilot.Value = NoPilot;
            if (RightPilot.Value == client) RightPilot.Value = NoPilot;
        }

        /// <summary>True when <paramref name="clientId"/> is the registered pilot of
        /// <paramref name="seat"/>, meaning they are allowed to drive it.</summary>
        public bool OwnsSeat(Seat seat, ulong clientId)
        {
            // The NoPilot guard stops a sender id equal to the sentinel from matching a free seat.
            return PilotOf(seat) == clientId && clientId != NoPilot;
        }

        /// <summary>The clientId driving <paramref name="seat"/> (NoPilot if free).</summary>
        public ulong PilotOf(Seat seat) => seat == Seat.Left ? LeftPilot.Value : RightPilot.Value;

        // ---------------------------------------------------------- Local UI (IMGUI)

        // Which seat does the LOCAL client hold, or null if it's only a spectator?
        private Seat? LocalSeat()
        {
            // OnGUI can run while networking is shutting down; with no manager the local player is
            // treated as a spectator.
            if (NetworkManager.Singleton == null) return null;
            ulong me = NetworkManager.Singleton.LocalClientId;
            if (LeftPilot.Value == me) return Seat.Left;
            if (RightPilot.Value == me) return Seat.Right;
            return null;
        }

        private void OnGUI()
        {
            // NetworkVariable values and RPCs are only meaningful once spawned, so nothing is
            // drawn before that.
            if (!IsSpawned) return;

            Seat? local = LocalSeat();
            string seatLabel = local.HasValue ? local.Value.ToString() : "none (spectator)";

            // --- Seat status ---
            GUI.Box(new Rect(10f, 300f, 260f, 78f), "JANKENBOTS · seat");
            GUI.Label(new Rect(20f, 322f, 240f, 20f), $"You hold: {seatLabel}");
            GUI.Label(new Rect(20f, 342f, 240f, 20f),
                $"Left: {SeatLabel(LeftPilot.Value)}   Right: {SeatLabel(RightPilot.Value)}");

            // --- Claim button for players without a seat; release button for pilots ---
            if (!local.HasValue)
            {
                // The Claim and Leave buttons share one rect; only one is drawn per frame, chosen
                // by whether the local client holds a seat.
                if (GUI.Button(new Rect(200f, 320f, 55f, 20f), "Claim"))
                    ClaimSeatRpc();
            }
            else
            {
                if (GUI.Button(new Rect(200f, 320f, 55f, 20f), "Leave"))
                    ReleaseSeatRpc();
            }

            // --- Controls help, relevant to the local role ---
            float y0 = 384f;
            float h = 54f;
            GUI.Box(new Rect(10f, y0, 260f, h), "Controls");
            if (local.HasValue)
            {
                GUI.Label(new Rect(20f, y0 + 20f, 240f, 18f), "W throttle · LShift pivot · A/D lean");
                GUI.Label(new Rect(20f, y0 + 34f, 240f, 18f), "Q leave · V camera · turn: differ vs teammate");
            }
            else
            {
                GUI.Label(new Rect(20f, y0 + 20f, 240f, 18f), "WASD move · Mouse look · Scroll zoom");
                GUI.Label(new Rect(20f, y0 + 34f, 240f, 18f), "E claim tread · V camera · Esc free cursor");
            }
        }

        /// <summary>
        /// Pilots are shown by client id, e.g. client 3 reads "#3"; the sentinel reads "free".
        /// </summary>
        private static string SeatLabel(ulong pilot) => pilot == NoPilot ? "free" : $"#{pilot}";
    }
}
