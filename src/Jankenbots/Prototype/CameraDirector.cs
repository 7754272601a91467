using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Jankenbots.Prototype
{
    /// <summary>
    /// Four cameras, cut with one key ('V'):
    ///   AvatarFollow     — third-person on YOUR player avatar; MOUSE-LOOK with a locked cursor.
    ///   RobotFollow      — third-person on the robot; orbit while holding RMB.
    ///   StandView        — fixed view from StandPoint_0, looking at the robot.
    ///   CinematicOrbit   — autonomous orbit around the robot for broadcast framing.
    ///
    /// The mode AUTO-follows whether you're piloting: unseated → your avatar, seated →
    /// the robot. V locks in a manual override; pilot state changing releases it. All
    /// four are Cinemachine cameras switched by priority; this script poses them itself.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraDirector : MonoBehaviour
    {
        public enum Mode { AvatarFollow, RobotFollow, StandView, CinematicOrbit }

        [Header("Follow distances")]
        public float avatarDistance = 8f;
        public float robotDistance = 16f;

        [Header("Look / zoom (Avatar & Robot)")]
        [Tooltip("Degrees of orbit per pixel of mouse drag (while holding RMB).")]
        public float lookSensitivity = 0.18f;
        [Tooltip("Metres of zoom per scroll notch.")]
        public float zoomSensitivity = 4f;
        public float minDistance = 3f;
        [Tooltip("How far you can pull the camera back. Big so you can survey the arena.")]
        public float maxDistance = 80f;
        public float minPitch = -8f;
        public float maxPitch = 78f;
        public float lookHeight = 1.2f;

        [Header("Cinematic orbit")]
        public float orbitRadius = 22f;
        public float orbitHeight = 10f;
        public float orbitSpeed = 16f;

        private Transform _bot;
        private Transform _standOverlook;

        private CinemachineCamera _avatar, _robot, _stand, _orbit;
        private CinemachineCamera[] _all;

        private Mode _mode;
        private bool _userOverride;     // true after you press V; auto-mode waits
        private bool _lastSeated;
        private float _pitch = 18f, _yaw;
        private float _dist = 8f;
        private float _cineAngle;
        private bool _cursorFree;       // Esc releases the avatar-view cursor

        private PlayerAvatar _local;

        private void Start()
        {
            // A CinemachineBrain on the main camera is what actually drives the
            // virtual cameras. Added at runtime so it lives with the rig.
            if (GetComponent<CinemachineBrain>() == null)
                gameObject.AddComponent<CinemachineBrain>();

            // Cinemachine and FollowCamera would fight over the camera transform —
            // the rig below owns the main camera now.
            var fc = GetComponent<FollowCamera>();
            if (fc != null) fc.enabled = false;

            // The robot and stand point are found by exact object name; if absent, the robot,
            // orbit and stand cameras are never posed.
            var botGo = GameObject.Find("Bot");
            if (botGo != null) _bot = botGo.transform;
            var ov = GameObject.Find("StandPoint_0");
            if (ov != null) _standOverlook = ov.transform;

            // Four cameras are created in the order of the Mode enum, so mode values index _all
            // directly in Apply.
            var rigRoot = new GameObject("CameraRigs").transform;
            _avatar = Make(rigRoot, "CM_AvatarFollow");
            _robot  = Make(rigRoot, "CM_RobotFollow");
            _stand  = Make(rigRoot, "CM_StandView");
            _orbit  = Make(rigRoot, "CM_CinematicOrbit");
            _all = new[] { _avatar, _robot, _stand, _orbit };

            Apply(_mode);
        }

        private CinemachineCamera Make(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            var vc = go.AddComponent<CinemachineCamera>();
            // All start at priority 0; Apply raises just the active one to 20 so the brain picks
            // it.
            vc.Priority = 0;
            return vc;
        }

        private void Update()
        {
            // The owned avatar may spawn after this script starts, so it is searched for each
            // frame until found.
            if (_local == null) _local = FindLocal();

            var kb = Keyboard.current;
            if (kb != null && kb.vKey.wasPressedThisFrame)
            {
                // Cycles through all four modes in enum order and wraps, e.g. CinematicOrbit goes
                // back to AvatarFollow.
                _mode = (Mode)(((int)_mode + 1) % _all.Length);
                _userOverride = true;
                Apply(_mode);
            }

            // Pilot state change releases the override and re-seats the camera.
            if (_local != null && _local.IsSeatedLocal != _lastSeated)
            {
                // Only a change in seated state clears the override, so V's choice holds until the
                // player claims or leaves a seat.
                _lastSeated = _local.IsSeatedLocal;
                _userOverride = false;
            }
            if (!_userOverride && _local != null)
            {
                var wanted = _local.IsSeatedLocal ? Mode.RobotFollow : Mode.AvatarFollow;
                // Apply runs only on an actual change, since it also resets the zoom distance.
                if (wanted != _mode) { _mode = wanted; Apply(_mode); }
            }

            if (kb != null && kb.escapeKey.wasPressedThisFrame)
                _cursorFree = !_cursorFree;

            // In avatar view the cursor stays locked & hidden (Esc frees it);
            // robot/stand/orbit views always show a normal cursor.
            bool lockCursor = _mode == Mode.AvatarFollow && !_cursorFree;
            Cursor.lockState = lockCursor ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !lockCursor;

            if (_mode == Mode.AvatarFollow || _mode == Mode.RobotFollow)
            {
                var mouse = Mouse.current;
                if (mouse != null)
                {
                    // Avatar view looks with the locked mouse; robot view orbits
                    // while RMB is held.
                    if (_mode == Mode.AvatarFollow ? lockCursor : mouse.rightButton.isPressed)
                    {
                        Vector2 d = mouse.delta.ReadValue();
                        _yaw += d.x * lookSensitivity;
                        // Pitch is clamped to -8..78 degrees by default, keeping the orbit from
                        // flipping over the top or going far below the target.
                        _pitch = Mathf.Clamp(_pitch - d.y * lookSensitivity, minPitch, maxPitch);
                    }
                    float scroll = mouse.scroll.ReadValue().y;
                    if (Mathf.Abs(scroll) > 0.01f)
                        _dist = Mathf.Clamp(_dist - Mathf.Sign(scroll) * zoomSensitivity, minDistance, maxDistance);
                }
            }
        }

        private void LateUpdate()
        {
            // Cameras are posed after Update so they use this frame's look and zoom; the avatar
            // camera still follows when the robot is missing.
            if (_local != null) PoseOrbit(_avatar, _local.transform);
            if (_bot == null) return;
            PoseOrbit(_robot, _bot);

            _cineAngle += orbitSpeed * Time.deltaTime;
            var centre = _bot.position + Vector3.up * lookHeight;
            // Offset sits orbitHeight above and orbitRadius behind the centre before rotation, so
            // the camera circles at 16 degrees per second by default.
            Vector3 off = Quaternion.Euler(0f, _cineAngle, 0f) * new Vector3(0f, orbitHeight, -orbitRadius);
            _orbit.transform.position = centre + off;
            _orbit.transform.rotation = Quaternion.LookRotation(centre - _orbit.transform.position);

            if (_standOverlook != null)
            {
                // Lifted 1.5 m above the stand point and re-aimed each frame so the fixed view
                // tracks the moving robot.
                _stand.transform.position = _standOverlook.position + Vector3.up * 1.5f;
                _stand.transform.rotation = Quaternion.LookRotation(_bot.position + Vector3.up * lookHeight - _stand.transform.position);
            }
        }

        // Orbit pose shared by Avatar & Robot (both use the same _yaw/_pitch/_dist).
        private void PoseOrbit(CinemachineCamera vc, Transform target)
        {
            var centre = target.position + Vector3.up * lookHeight;
            // Vector3.back rotated by pitch and yaw puts the camera behind and, for positive
            // pitch, above the target.
            Vector3 orient = Quaternion.Euler(_pitch, _yaw, 0f) * Vector3.back;
            var pos = centre + orient * _dist;
            vc.transform.position = pos;
            vc.transform.rotation = Quaternion.LookRotation(centre - pos);
        }

        private PlayerAvatar FindLocal()
        {
            // Only the instance owned by this client counts as the local avatar.
            foreach (var a in FindObjectsByType<PlayerAvatar>(FindObjectsSortMode.None))
                if (a.IsOwner) return a;
            return null;
        }

        private void Apply(Mode m)
        {
            for (int i = 0; i < _all.Length; i++)
                _all[i].Priority = (int)m == i ? 20 : 0;
            // Entering a follow mode resets zoom to its default distance; stand and orbit keep the
            // last value.
            if (m == Mode.AvatarFollow) _dist = avatarDistance;
            else if (m == Mode.RobotFollow) _dist = robotDistance;
        }
    }
}
