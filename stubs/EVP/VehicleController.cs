// Stand-in for Edy's Vehicle Physics (EVP) VehicleController: plain kinematic car model on flat
// ground. Each Update it turns throttle, brake, handbrake and steer input into a signed speed
// along the car's forward and a yaw rate, moves the transform and writes the Rigidbody velocity.
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        protected const float Wheelbase = 2.6f;
        protected const float Gravity = 9.81f;
        protected const float RollingDrag = 0.3f;
        protected const float AirDrag = 0.0015f;
        protected const float StandstillSpeed = 0.5f;

        /// <summary>0..1</summary>
        public float throttleInput;
        /// <summary>0..1; slows the car, and at a standstill drives it in reverse.</summary>
        public float brakeInput;
        /// <summary>0..1; slows the car to a stop, never reverses.</summary>
        public float handbrakeInput;
        /// <summary>-1..1, positive turns right.</summary>
        public float steerInput;

        /// <summary>Newtons; acceleration is force / Rigidbody.mass.</summary>
        public float maxDriveForce = 2000f;
        public float maxBrakeForce = 3000f;
        /// <summary>m/s (100 km/h).</summary>
        public float maxSpeedForward = 27.78f;
        public float maxSpeedReverse = 8f;
        public float maxSteerAngle = 35f;
        /// <summary>Grip: the sideways acceleration of a turn is held under tireFriction × g.</summary>
        public float tireFriction = 1f;
        /// <summary>0..1: how long the drive force holds up toward top speed (1 = full force up to it).</summary>
        public float forceCurveShape = 0.5f;
        /// <summary>Kept for the AI's setup; the flat model does not roll.</summary>
        public float antiRoll = 0.3f;
        /// <summary>
        /// Ground surface (grip/FX per ground material) handling switch; VehicleControllerHelper.
        /// SetGroundMaterialManager sets it. The stand-in simulates no ground surfaces.
        /// </summary>
        public bool useGroundMaterials = true;

        protected Rigidbody m_rigidbody;

        public Rigidbody cachedRigidbody
        {
            get
            {
                if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>();
                return m_rigidbody;
            }
        }

        /// <summary>Signed speed in m/s along the car's forward (negative when reversing).</summary>
        public float speed
        {
            get { return Vector3.Dot(cachedRigidbody.velocity, transform.forward); }
        }

        protected virtual void Update()
        {
            if (cachedRigidbody.isKinematic) return;

            float dt = Time.deltaTime;
            float mass = cachedRigidbody.mass;
            float v = speed;
            float decel = handbrakeInput * maxBrakeForce / mass + RollingDrag + AirDrag * v * v;

            if (brakeInput > 0f && throttleInput <= 0f && v < StandstillSpeed)
            {
                v -= brakeInput * maxDriveForce * ForceFactor(-v, maxSpeedReverse) / mass * dt;
            }
            else
            {
                v += throttleInput * maxDriveForce * ForceFactor(v, maxSpeedForward) / mass * dt;
                decel += brakeInput * maxBrakeForce / mass;
            }
            v = Mathf.Clamp(Mathf.MoveTowards(v, 0f, decel * dt), -maxSpeedReverse, maxSpeedForward);

            // Yaw rate of a bicycle model, limited so that v × yawRate stays within the grip.
            float yawRate = v * steerInput * maxSteerAngle * Mathf.Deg2Rad / Wheelbase;
            float maxYawRate = tireFriction * Gravity / Mathf.Max(Mathf.Abs(v), 1f);
            yawRate = Mathf.Clamp(yawRate, -maxYawRate, maxYawRate);

            transform.rotation = transform.rotation * Quaternion.Euler(0f, yawRate * Mathf.Rad2Deg * dt, 0f);
            Vector3 velocity = transform.forward * v;
            transform.position += velocity * dt;
            cachedRigidbody.velocity = velocity;
            cachedRigidbody.angularVelocity = new Vector3(0f, yawRate, 0f);
        }

        /// <summary>Share of the drive force left at this speed: 1 - (speed / maxSpeed)^(1 / (1 - forceCurveShape)).</summary>
        protected virtual float ForceFactor(float v, float maxSpeed)
        {
            return 1f - Mathf.Pow(Mathf.Clamp01(v / maxSpeed), 1f / (1f - forceCurveShape));
        }
    }
}
