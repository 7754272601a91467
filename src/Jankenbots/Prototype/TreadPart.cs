using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Jankenbots.Prototype
{
    /// <summary>
    /// One tread on an 8-Wheeler, pushing the shared chassis Rigidbody at its own world
    /// position. All drive logic runs on the server:
    ///
    ///   • Throttle drives along the tread's forward axis and adds a yaw assist whose sign
    ///     depends on the side, so equal throttle on both treads keeps a straight line and
    ///     a difference between them turns the chassis.
    ///   • Pivot plants the tread: it resists the chassis moving at its point and damps spin.
    ///   • Lean applies ballast torque about the tread's forward axis.
    ///
    /// Pilots poll their keys locally and send them through SubmitTreadInputRpc, which the
    /// server accepts only from the tread's registered seat holder. The host pilots through
    /// the same RPC, so the control math runs in one place.
    /// </summary>
    [DisallowMultipleComponent]
    public class TreadPart : NetworkBehaviour
    {
        public enum Side { Left, Right }

        [Header("Identity")]
        [Tooltip("Which tread this is → which SeatManager seat it maps to, and (via its world position) which side of the chassis it pushes.")]
        public Side side = Side.Left;

        [Header("Shared body")]
        [Tooltip("The ONE simulated chassis Rigidbody every tread pushes on. Leave empty to auto-find on a parent.")]
        public Rigidbody chassis;

        [Header("Debug / testing")]
        [Tooltip("HOST ONLY: when true, this tread ignores seat/input and drives at full cruise every FixedUpdate. Lets ONE machine feel two-tread coordination — the host auto-drives one tread while a friend/clone drives the other. Leave OFF for real play.")]
        public bool debugAutoDriveFull = false;

        [Header("(a) Throttle — snap-to-cruise")]
        [Tooltip("Force (Newtons) applied at full-forward stick. This is the 'cruise' the tread snaps to.")]
        public float cruiseForce = 1200f;
        [Tooltip("Below this stick magnitude we treat throttle as zero.")]
        [Range(0f, 0.5f)] public float throttleDeadzone = 0.08f;
        [Tooltip("Extra yaw torque (N·m) at full throttle, REINFORCING the natural differential turn so steering reads clearly even with ground friction. Left/Right push opposite ways, so equal throttle cancels to zero → straight line preserved. Set 0 to rely on pure emergent differential. Flip sign in code if it ever fights the turn.")]
        public float yawAssistTorque = 220f;

        [Header("(b) Lock-pivot — plant this tread as an anchor")]
        [Tooltip("How hard the planted tread resists the chassis sliding at its position.")]
        public float pivotAnchorStrength = 2500f;
        [Tooltip("Extra angular damping (torque opposing spin) while planting.")]
        public float pivotAngularResistance = 400f;

        [Header("(c) Passive lean — anti-tip ballast")]
        [Tooltip("Ballast torque (N·m) at full sideways stick, applied along the drive (forward) axis.")]
        public float leanTorque = 800f;
        [Tooltip("Below this sideways magnitude, no lean torque.")]
        [Range(0f, 0.5f)] public float leanDeadzone = 0.08f;

        /// <summary>
        /// Resolved once in Awake from a parent; when null, no input is sent and the server drives
        /// nothing except the debug auto-drive.
        /// </summary>
        private SeatManager _seats;

        // Latest pilot intent, stored on the server by SubmitTreadInputRpc and acted on
        // in FixedUpdate.
        private float _throttle;    // 0..1 along the tread's own forward
        private bool _pivotHeld;
        private float _lean;        // -1..1 sideways

        /// <summary>
        /// Side and Seat are separate enums with matching members, so this maps Left to Left and
        /// Right to Right.
        /// </summary>
        private SeatManager.Seat MySeat => side == Side.Left ? SeatManager.Seat.Left
                                                              : SeatManager.Seat.Right;

        private void Awake()
        {
            // Only filled from a parent when not set in the inspector, so an assigned body is
            // kept.
            if (chassis == null) chassis = GetComponentInParent<Rigidbody>();
            _seats = GetComponentInParent<SeatManager>();
        }

        // ---------------------------------------------------------- Client → server input

        // Every client polls raw keys locally and, while it holds the matching seat, sends
        // them to the server each frame.
        private void Update()
        {
            if (!IsSpawned || _seats == null) return;
            ulong me = NetworkManager.Singleton.LocalClientId;
            // Only the client holding this tread's seat sends input, so each pilot drives just
            // their own tread even though every client runs this.
            if (_seats.PilotOf(MySeat) != me) return;

            float throttle = ReadThrottle();
            bool pivot = ReadPivotHeld();
            float lean = ReadLean();

            // Sent every rendered frame, including all-zero input, so releasing a key reaches the
            // server as zero rather than leaving the last value held.
            SubmitTreadInputRpc(throttle, pivot, lean);
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void SubmitTreadInputRpc(float throttle, bool pivotHeld, float lean,
                                         RpcParams rpcParams = default)
        {
            // Only the registered pilot may drive this tread.
            if (_seats == null || !_seats.OwnsSeat(MySeat, rpcParams.Receive.SenderClientId))
                return;

            // Values from the client are clamped here, so the server stores throttle in 0..1 and
            // lean in -1..1 whatever is sent.
            _throttle = Mathf.Clamp01(throttle);
            _pivotHeld = pivotHeld;
            _lean = Mathf.Clamp(lean, -1f, 1f);
        }

        // ---------------------------------------------------------- Server physics

        private void FixedUpdate()
        {
            // Clients never add forces; the chassis motion they see comes from the server.
            if (!IsServer) return;        // simulate ONLY on the server
            if (chassis == null) return;

            // ---- DEBUG / TESTING: auto-drive (host-only) ----
            // Ignore seat/input and drive at full cruise. Lets ONE machine feel 1P-pivot
            // vs 2P-straight vs differential turning: the host auto-drives one tread
            // while a friend (or another player) drives the other.
            if (debugAutoDriveFull)
            {
                // Bypasses seats, input and the deadzone entirely, so this tread pushes with the
                // full cruiseForce even with nobody seated.
                chassis.AddForceAtPosition(transform.forward * cruiseForce,
                                           transform.position, ForceMode.Force);
                return;
            }

            // ---- Seated-only control ----
            // A free seat drives nothing: clear any stale intent so the tread doesn't keep
            // running after its pilot has left.
            if (_seats == null || _seats.PilotOf(MySeat) == SeatManager.NoPilot)
            {
                // Clearing on the server keeps a later pilot from inheriting the previous pilot's
                // last throttle, pivot or lean.
                _throttle = 0f;
                _pivotHeld = false;
                _lean = 0f;
                return;
            }

            // Forces are applied at THIS tread's world point; along transform.forward
            // (the tread's own forward axis). 
            Vector3 point = transform.position;

            // (b) PIVOT — takes precedence over throttle: planting IS the command to stop
            // forward drive on this side and rotate the body. Anchor the tread to its
            // contact point (stop its sideways drift / damp spin) so the chassis pivots.
            if (_pivotHeld)
            {
                // This is the full point velocity, forward and vertical included, so the anchor
                // brakes all motion at the tread point, not only sideways drift.
                Vector3 pointVelocity = chassis.GetPointVelocity(point);
                chassis.AddForceAtPosition(-pointVelocity * pivotAnchorStrength, point,
                                           ForceMode.Force);
                chassis.AddTorque(-chassis.angularVelocity * pivotAngularResistance,
                                  ForceMode.Force);
                // Returning here also skips lean, so while pivot is held neither throttle nor lean
                // applies on this tread.
                return;
            }

            // (a) THROTTLE — snap-to-cruise forward drive.
            if (_throttle > throttleDeadzone)
            {
                // Force scales linearly with throttle: at 1 it is cruiseForce, 1200 N by default.
                Vector3 drive = transform.forward * (_throttle * cruiseForce);
                chassis.AddForceAtPosition(drive, point, ForceMode.Force);

                // In 2P this is also the co-op straight-line assist: equal throttle on
                // both sides → equal assist → straight; a delta between the two throttles
                // → a differential yaw that TIGHTENS the turn beyond the pure-drag value.
                float turnSign = side == Side.Left ? 1f : -1f;
                // Left adds +throttle and Right -throttle about the chassis up axis, so equal
                // throttles cancel; Left at 1 and Right at 0 nets +220 N·m by default.
                chassis.AddTorque(chassis.transform.up * (turnSign * _throttle * yawAssistTorque),
                                  ForceMode.Force);
            }

            // (c) PASSIVE LEAN — ambient sideways ballast torque, anti-tip, composes with (a).
            if (Mathf.Abs(_lean) > leanDeadzone)
                chassis.AddTorque(transform.forward * (_lean * leanTorque), ForceMode.Force);
        }

        // ---------------------------------------------------------- Input polling (client)

        // New Input System keyboard state, polled in Update.

        private float ReadThrottle()
        {
            // Keyboard.current is null without a keyboard, which reads as no throttle.
            var kb = Keyboard.current;
            if (kb == null) return 0f;
            float t = (kb.wKey.isPressed || kb.upArrowKey.isPressed) ? 1f : 0f;
            // Keys give only 0 or 1, so with a deadzone up to its 0.5 maximum this never changes
            // the value.
            return t < throttleDeadzone ? 0f : t;
        }

        private bool ReadPivotHeld()
        {
            var kb = Keyboard.current;
            return kb != null && (kb.leftShiftKey.isPressed || kb.rightShiftKey.isPressed);
        }

        private float ReadLean()
        {
            var kb = Keyboard.current;
            if (kb == null) return 0f;
            float l = 0f;
            if (kb.aKey.isPressed || kb.leftArrowKey.isPressed) l -= 1f;
            if (kb.dKey.isPressed || kb.rightArrowKey.isPressed) l += 1f;
            // A and D together cancel to 0, so opposing keys produce no lean.
            return Mathf.Abs(l) < leanDeadzone ? 0f : l;
        }
    }
}
