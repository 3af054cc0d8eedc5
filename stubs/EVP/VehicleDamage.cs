// Stand-in for Edy's Vehicle Physics (EVP) VehicleDamage: deforms no mesh; accumulates a damage
// amount from collision impacts (relative speed scaled) until Repair().
using UnityEngine;

namespace EVP
{
    public class VehicleDamage : MonoBehaviour
    {
        /// <summary>Damage per m/s of impact speed.</summary>
        protected const float DamagePerImpactSpeed = 0.1f;

        public float meshDamage { get; set; }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            meshDamage += collision.relativeVelocity.magnitude * DamagePerImpactSpeed;
        }

        public void Repair()
        {
            meshDamage = 0f;
        }
    }
}
