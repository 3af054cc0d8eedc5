// Stand-in for Edy's Vehicle Physics (EVP) VehicleAudio: plays no sound; derives the simulated gear
// and engine rpm from the VehicleController's speed (equal speed bands per forward gear).
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour
    {
        protected const int GearCount = 5;
        protected const float IdleRpm = 800f;
        protected const float MaxRpm = 6000f;
        protected const float StoppedSpeed = 0.5f;

        protected VehicleController m_controller;

        protected float signedSpeed
        {
            get
            {
                if (m_controller == null) m_controller = GetComponent<VehicleController>();
                return m_controller.speed;
            }
        }

        protected float gearBand
        {
            get { return m_controller.maxSpeedForward / GearCount; }
        }

        /// <summary>0 when stopped, -1 reversing, 1..5 forward by speed band.</summary>
        public int simulatedGear
        {
            get
            {
                float v = signedSpeed;
                if (Mathf.Abs(v) < StoppedSpeed) return 0;
                if (v < 0f) return -1;
                return Mathf.Min(1 + (int)(v / gearBand), GearCount);
            }
        }

        /// <summary>Idle rpm at the bottom of the gear's speed band up to max rpm at its top.</summary>
        public float simulatedEngineRpm
        {
            get
            {
                float v = Mathf.Abs(signedSpeed);
                float inBand = simulatedGear <= 1 ? v : v - (simulatedGear - 1) * gearBand;
                return Mathf.Lerp(IdleRpm, MaxRpm, inBand / gearBand);
            }
        }
    }
}
