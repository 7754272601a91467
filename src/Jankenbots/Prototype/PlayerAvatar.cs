using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace Jankenbots.Prototype
{
    // The gather/home player avatar: a walking human controlled by its owning
    // client. NetworkObject for presence + a NetworkTransform replicates its
    // position/rotation so everyone sees everyone walk around the home yard.
    //
    // CONTROL = CharacterController. NetworkTransform makes the Rigidbody
    // body kinematic and treats physics events as "server corrections", which
    // is what was fighting (snapping it back off walls). A CharacterController
    // is the transform-native mover for a Netcode human: it moves when you call
    // Move() (snappy, terrain-aware) and NetworkTransform still replicates the
    // final transform. The character becomes its OWN replicated body — there's
    // no separate chassis Rigidbody sync to fight. WASD/arrow input from the
    // new Input System is camera-relative for the client.
    //
    // E claims a seat on the bot, Q releases it. While seated the avatar stands
    // at the seat's stand point and doesn't walk.
    [RequireComponent(typeof(CharacterController))]
    public class PlayerAvatar : NetworkBehaviour
    {
        [Header("Movement")]
        [Tooltip("Run speed in m/s.")]
        public float moveSpeed = 5f;

        [Tooltip("How fast the avatar ramps UP to full speed (m/s^2). " +
                 "Lower = floatier start.")]
        public float acceleration = 45f;

        [Tooltip("How fast the avatar ramps DOWN to a stop (m/s^2). " +
                 "Higher = snappier stop.")]
        public float deceleration = 60f;

        [Tooltip("How fast the avatar turns to face its movement direction (deg/s).")]
        public float turnSpeed = 720f;

        [Tooltip("Gravity (m/s^2, negative). Keeps the CharacterController grounded.")]
        public float gravity = -20f;

        private CharacterController _cc;
        private Animator _anim;
        private NetworkTransform _nt;
        private SeatManager _seats;
        private Transform _standLeft;
        private Transform _standRight;
        private float _vy;              // vertical velocity (gravity)
        private Vector3 _horizVel;      // smoothed horizontal velocity (accel/decel)
        private Vector3 _lastPos;       // previous-frame position, to derive animator Speed
        private float _animSpeed;       // smoothed speed fed to the animator
        private static readonly int SpeedHash = Animator.StringToHash("Speed");
        private bool _seated;
        private Vector3 _returnPos;
        private bool _hasReturn;

        public bool IsSeatedLocal => _seated;

        private void Awake()
        {
            _cc = GetComponent<CharacterController>();
            _anim = GetComponentInChildren<Animator>();
            _nt = GetComponent<NetworkTransform>();
            _lastPos = transform.position;
        }

        public override void OnNetworkSpawn()
        {
            _lastPos = transform.position;
            _seats = FindFirstObjectByType<SeatManager>();
            // If a stand point is missing, seating still happens but the avatar is not moved.
            var sl = GameObject.Find("StandPoint_0");
            if (sl != null) _standLeft = sl.transform;
            var sr = GameObject.Find("StandPoint_1");
            if (sr != null) _standRight = sr.transform;

            if (IsOwner)
            {
                // Offset the owner to a distinct ring spot per client, so
                // multiple players don't all pile into one spot.
                float ang = OwnerClientId * 1.3f;
                // The ring angle is 1.3 rad per client id and the radius is 2 + id: client 0 moves
                // by (2, 0, 0), client 1 by about (0.80, 0, 2.89).
                transform.position += new Vector3(Mathf.Cos(ang), 0f, Mathf.Sin(ang)) * (2f + OwnerClientId);
                _lastPos = transform.position;
            }
        }

        private void Update()
        {
            if (!IsSpawned) return;

            if (IsOwner)
            {
                var local = LocalSeat();
                bool nowSeated = local != null;
                // Seat state comes from SeatManager, not from the key press, so entering and
                // leaving run once per change, after the RPC's result arrives.
                if (nowSeated != _seated)
                {
                    if (nowSeated) EnterSeated(local.Value);
                    else ExitSeated();
                }

                var kb = Keyboard.current;
                if (_seats != null && kb != null)
                {
                    // E works only while standing, Q only while seated. These only send requests;
                    // _seated follows once PilotOf reports the result.
                    if (!_seated && kb.eKey.wasPressedThisFrame) _seats.ClaimSeatRpc();
                    else if (_seated && kb.qKey.wasPressedThisFrame) _seats.ReleaseSeatRpc();
                }

                if (!_seated) OwnerMove();
            }

            // Derive the (locally smoothed) move speed from our own position
            // delta and drive the Animator's Speed float. This works for the
            // owner AND for remote players (whose transform is replicated), so
            // everyone's walk/idle blend matches everyone's actual motion.
            var frameDelta = transform.position - _lastPos;
            frameDelta.y = 0f;
            // Guards the division when deltaTime is 0, for example with timeScale 0.
            float dt = Mathf.Max(Time.deltaTime, 0.0001f);
            float rawSpeed = frameDelta.magnitude / dt;
            _lastPos = transform.position;
            // Lerp clamps t to 1, so frames longer than 1/12 s (about 83 ms) jump straight to the
            // raw speed; at 60 fps t is 0.2.
            _animSpeed = Mathf.Lerp(_animSpeed, rawSpeed, 12f * Time.deltaTime);
            if (_anim != null) _anim.SetFloat(SpeedHash, _animSpeed);
        }

        private SeatManager.Seat? LocalSeat()
        {
            if (_seats == null || NetworkManager.Singleton == null) return null;
            ulong me = NetworkManager.Singleton.LocalClientId;
            // Left is tested first, so if both seats name this client the avatar stands at Left.
            if (_seats.PilotOf(SeatManager.Seat.Left) == me) return SeatManager.Seat.Left;
            if (_seats.PilotOf(SeatManager.Seat.Right) == me) return SeatManager.Seat.Right;
            return null;
        }

        // On mounting, remember where we stood and teleport the avatar to the
        // seat's stand point.
        private void EnterSeated(SeatManager.Seat seat)
        {
            _seated = true;
            _returnPos = transform.position;
            _hasReturn = true;
            _horizVel = Vector3.zero; _vy = 0f;   // reset locomotion for a clean snap
            var stand = seat == SeatManager.Seat.Left ? _standLeft : _standRight;
            if (stand != null) TeleportTo(stand.position, stand.rotation);
        }

        private void ExitSeated()
        {
            _seated = false;
            _horizVel = Vector3.zero; _vy = 0f;
            // Returns to the spot saved on entry, raised 0.2 m; gravity then brings the controller
            // back down.
            if (_hasReturn) TeleportTo(_returnPos + Vector3.up * 0.2f, transform.rotation);
        }

        // Snap the CharacterController avatar to a position/rotation. We set
        // the transform directly, disabling the controller around the move so
        // it doesn't override the new position, then tell NetworkTransform.
        private void TeleportTo(Vector3 pos, Quaternion rot)
        {
            // The controller must be off while the transform is set, or it keeps its old position;
            // its previous enabled state is restored rather than forced on.
            bool wasOn = _cc.enabled;
            _cc.enabled = false;
            transform.SetPositionAndRotation(pos, rot);
            _cc.enabled = wasOn;
            _lastPos = pos;     // so the next frame's Speed delta doesn't read the snap as a huge sprint
            // NetworkTransform.Teleport makes peers jump to the new pose instead of interpolating
            // across it.
            if (_nt != null) _nt.Teleport(pos, rot, transform.localScale);
        }

        private void OwnerMove()
        {
            var kb = Keyboard.current;
            float x = 0f, z = 0f;
            if (kb != null)
            {
                if (kb.aKey.isPressed || kb.leftArrowKey.isPressed) x -= 1f;
                if (kb.dKey.isPressed || kb.rightArrowKey.isPressed) x += 1f;
                if (kb.wKey.isPressed || kb.upArrowKey.isPressed) z += 1f;
                if (kb.sKey.isPressed || kb.downArrowKey.isPressed) z -= 1f;
            }

            // Movement is relative to the camera (third person): W moves away
            // from the camera, A/D strafe relative to it, and the avatar turns
            // to face where it's moving.
            Vector3 fwd = Vector3.forward, right = Vector3.right;
            var cam = Camera.main;
            if (cam != null)
            {
                fwd = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up);
                // A camera looking straight down projects its forward to near zero; its up vector
                // then gives the horizontal forward.
                if (fwd.sqrMagnitude < 1e-4f)
                    fwd = Vector3.ProjectOnPlane(cam.transform.up, Vector3.up);
                fwd.Normalize();
                right = Vector3.ProjectOnPlane(cam.transform.right, Vector3.up).normalized;
            }
            Vector3 move = right * x + fwd * z;
            // Diagonal input (1, 1) has length 1.41 and is cut to 1; shorter vectors keep their
            // length.
            if (move.sqrMagnitude > 1f) move.Normalize();   // keep diagonal speed = straight

            // Ease toward the target velocity (acceleration when input, deceleration when
            // releasing) — removes the bouncy instant-stop on release — then move
            // with the Character Controller (gravity keeps it grounded).
            Vector3 targetHoriz = move * moveSpeed;
            // The defaults reach 5 m/s in about 0.11 s (5/45) and stop in about 0.08 s (5/60).
            float rate = move.sqrMagnitude > 0.001f ? acceleration : deceleration;
            _horizVel = Vector3.MoveTowards(_horizVel, targetHoriz, rate * Time.deltaTime);

            // While grounded, fall speed is reset to a small -2 instead of building up, which
            // keeps a downward push for the controller's ground check.
            if (_cc.isGrounded && _vy < 0f) _vy = -2f;
            _vy += gravity * Time.deltaTime;

            _cc.Move((_horizVel + new Vector3(0f, _vy, 0f)) * Time.deltaTime);

            // A squared speed of 0.05 is about 0.22 m/s; below it the facing is left alone, so a
            // near-zero vector never drives the rotation.
            if (_horizVel.sqrMagnitude > 0.05f)
            {
                var want = Quaternion.LookRotation(new Vector3(_horizVel.x, 0f, _horizVel.z));
                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation, want, turnSpeed * Time.deltaTime);
            }
            // NetworkTransform (interpolated) replicates this transform.
        }
    }
}
