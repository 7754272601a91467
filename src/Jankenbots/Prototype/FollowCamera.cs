using UnityEngine;

namespace Jankenbots.Prototype
{
    // Stable, NON-rolling third-person follow camera for the walkable bot.
    // DESIGN CONSTRAINT: the bot can flip/roll nauseatingly, so this camera
    // FOLLOWS but deliberately does NOT copy the target's rotation — that
    // would make it roll/orbit/shake with the bot and cause vertigo.
    //
    //   * POSITION follows the bot with a FIXED WORLD-space offset (it never
    //     borrows the bot's own axes, so a flipped bot can't flip the camera
    //     with it), and
    //   * ROTATION smoothly LOOKS AT a point on the bot (default: the bot's
    //     own position), always Vector3.up as up — never the bot's roll.
    // So the horizon stays level and motion stays smooth; the camera behaves
    // like a wide-angle lens glued to a crane, panning/sliding smoothly as
    // the bot lurches around.
    //
    // Target resolution: a conscious MINIMAL approach. We try `target` (if
    // assigned in the Inspector) first, then fall back to finding a
    // GameObject literally named "Bot" in the scene, then to the first
    // SeatManager found in the scene (which lives on the Bot chassis in this
    // project). `target` is public and nullable, so it can also be wired up
    // / re-pointed at runtime without changing this script.
    //
    // Usage: drop on a Camera. It works on its own; tweak the Inspector
    // fields below without recompiling.
    public class FollowCamera : MonoBehaviour
    {
        [Header("Target")]
        [Tooltip("The bot chassis to follow. Leave empty to auto-find at Start " +
                 "(by name 'Bot', falling back to any SeatManager in the scene) — " +
                 "handy if the bot ends up spawned rather than placed in-scene.")]
        public Transform target;

        [Tooltip("Name to search for if Target is empty. Matches the in-scene " +
                 "Bot chassis GameObject.")]
        public string targetFallbackName = "Bot";

        /// <summary>
        /// The offset is never rotated with the target, so a yaw turn of the bot does not swing the
        /// camera round behind it.
        /// </summary>
        [Header("Framing — fixed WORLD-space offset from the target")]
        [Tooltip("Offset from the target's position, in WORLD axes (NOT the " +
                 "bot's local axes — see the nausea note in the class doc). " +
                 "Default sits behind and above a bot-scale body.")]
        public Vector3 worldOffset = new Vector3(0f, 8f, -12f);

        [Header("Smoothing")]
        [Tooltip("Approximate time (seconds) for the camera position to catch " +
                 "up to the target. Bigger = lazier/smoother, smaller = " +
                 "snappier/closer to rigid.")]
        [Range(0.02f, 2f)]
        public float positionSmoothTime = 0.25f;

        /// <summary>
        /// At 60 fps the default 180 deg/s allows 3 degrees of turn per frame.
        /// </summary>
        [Tooltip("Degrees/sec cap the look-at direction can rotate. Keeps a " +
                 "sudden bot lurch from whip-panning the view.")]
        public float lookAtDegreesPerSecond = 180f;

        [Tooltip("Extra height added to the look-at point above the target's " +
                 "pivot, so we frame the bot's body rather than staring at its " +
                 "feet.")]
        public float lookAtHeightOffset = 1f;

        private Vector3 _positionVelocity;       // SmoothDamp state for position.
        private Quaternion _currentLookRotation; // Smoothed, rate-limited look.

        private void Start()
        {
            if (target == null)
            {
                target = FindTarget();
            }

            if (target != null)
            {
                // Snap to the framed pose once so we don't spend the first
                // few frames visibly sliding in from world-origin.
                transform.position = target.position + worldOffset;
                // With the default offset (0, 8, -12) and height offset 1, this direction is (0,
                // -7, 12); it is zero only when worldOffset equals (0, lookAtHeightOffset, 0).
                _currentLookRotation =
                    Quaternion.LookRotation(LookPoint() - transform.position, Vector3.up);
                transform.rotation = _currentLookRotation;
            }
        }

        // LateUpdate (not Update) so we read the bot's final, already-moved
        // transform for the frame — otherwise we'd lag it one frame and any
        // bot-side motion would show as camera jitter.
        private void LateUpdate()
        {
            // A destroyed target compares equal to null in Unity, so losing the bot also drops
            // back to searching every frame until a new one turns up.
            if (target == null)
            {
                // Re-check in case the target got spawned/loaded after Start.
                target = FindTarget();
                if (target == null)
                {
                    return; // Nothing to follow yet — fail silently, stay put.
                }
            }

            // --- Position: fixed WORLD offset from the target's position -----
            Vector3 desiredPosition = target.position + worldOffset;
            // _positionVelocity carries over between frames; SmoothDamp needs that state to ease
            // in and out, so it must not be reset each frame.
            transform.position = Vector3.SmoothDamp(
                transform.position, desiredPosition, ref _positionVelocity, positionSmoothTime);

            // --- Rotation: smooth LookRotation toward a point on the bot -----
            Vector3 lookPoint = LookPoint();
            Vector3 toLookPoint = lookPoint - transform.position;

            // 0.0001 squared is 0.01 units. Any closer and the look direction is undefined, so the
            // previous rotation is kept.
            if (toLookPoint.sqrMagnitude > 0.0001f)
            {
                // Up is ALWAYS world-up, so the horizon stays level no matter
                // how the bot rolls. We never read target.rotation here.
                Quaternion desiredLookRotation =
                    Quaternion.LookRotation(toLookPoint, Vector3.up);

                // RotateTowards (degrees/sec cap) instead of a pure damp/slerp
                // keeps turns gentle and rate-limited: a sharp bot lurch can't
                // whip the camera faster than lookAtDegreesPerSecond, so the
                // view pans/slides rather than snaps. Also sidesteps Quaternion
                // SmoothDamp, which is easy to get wrong.
                _currentLookRotation = Quaternion.RotateTowards(
                    _currentLookRotation, desiredLookRotation,
                    lookAtDegreesPerSecond * Time.deltaTime);

                transform.rotation = _currentLookRotation;
            }
        }

        // Where the camera should aim: the target's position, biased up by a
        // fixed world amount toward the bot's body rather than its base.
        private Vector3 LookPoint()
        {
            // Callers only reach this with target non-null.
            return target.position + Vector3.up * lookAtHeightOffset;
        }

        // Minimal, conscious fallback chain. Deliberately NOT caching the
        // result — re-checking each frame while target is null is cheap and
        // means the camera attaches correctly if the bot spawns later.
        private Transform FindTarget()
        {
            // An empty name skips the by-name search and goes straight to SeatManager.
            // GameObject.Find only returns active objects, so an inactive Bot is not found.
            if (!string.IsNullOrEmpty(targetFallbackName))
            {
                GameObject byName = GameObject.Find(targetFallbackName);
                if (byName != null)
                {
                    return byName.transform;
                }
            }

            // This also sees active objects only by default; with several SeatManagers, which one
            // is returned is not defined.
            SeatManager seatManager = FindFirstObjectByType<SeatManager>();
            if (seatManager != null)
            {
                return seatManager.transform;
            }

            return null;
        }
    }
}
