// Stand-in for the Unity engine's physics (UnityEngine.Rigidbody, ForceMode, CharacterController):
// a free rigid body with one moment of inertia and no gravity, drag or collisions, and a character
// controller whose only ground is the plane y = 0.
namespace UnityEngine
{
    public enum ForceMode { Force }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        /// <summary>The one moment of inertia (kg·m²) about every axis through the centre.</summary>
        public float inertia = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;   // rad/s

        private Vector3 _force, _torque;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            _force += force;
            _torque += Vector3.Cross(position - transform.position, force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode) => _torque += torque;

        public Vector3 GetPointVelocity(Vector3 worldPoint) =>
            velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);

        // One physics step: the summed forces change the velocities, which move and turn the body.
        internal void Step()
        {
            float dt = Time.deltaTime;
            velocity += _force / mass * dt;
            angularVelocity += _torque / inertia * dt;
            _force = _torque = Vector3.zero;
            transform.position += velocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public class CharacterController : Behaviour
    {
        public bool isGrounded { get; private set; }

        // Moves by the motion, not below the ground; does nothing while disabled.
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
        }
    }
}
