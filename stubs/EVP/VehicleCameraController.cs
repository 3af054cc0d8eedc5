// Stand-in for Edy's Vehicle Physics (EVP) VehicleCameraController: moves its own transform (the
// camera) after the target each LateUpdate, by mode: in the driver's seat, smoothly behind, at a
// fixed orbit, or looking at the target from where it stands.
using UnityEngine;

namespace EVP
{
    public class VehicleCameraController : MonoBehaviour
    {
        public enum Mode { AttachTo, SmoothFollow, MouseOrbit, LookAt }

        protected static readonly Vector3 SeatOffset = new Vector3(-0.35f, 1.1f, 0.1f);
        protected const float FollowDistance = 6f;
        protected const float FollowHeight = 2f;
        protected const float FollowDamping = 5f;
        protected const float OrbitDistance = 8f;
        protected const float OrbitHeight = 3f;

        public Mode mode = Mode.SmoothFollow;
        public Transform target;

        /// <summary>Puts the camera at once where its mode wants it (behind the target when following).</summary>
        public void ResetCamera()
        {
            if (mode != Mode.LookAt) transform.position = DesiredPosition();
            LookAtTarget();
        }

        protected virtual void LateUpdate()
        {
            if (target == null) return;

            if (mode == Mode.SmoothFollow)
                transform.position = Vector3.Lerp(transform.position, DesiredPosition(), Mathf.Clamp01(FollowDamping * Time.deltaTime));
            else if (mode != Mode.LookAt)
                transform.position = DesiredPosition();
            LookAtTarget();
        }

        protected virtual Vector3 DesiredPosition()
        {
            switch (mode)
            {
                case Mode.AttachTo:
                    return target.TransformPoint(SeatOffset);
                case Mode.MouseOrbit:
                    return target.position + new Vector3(0f, OrbitHeight, -OrbitDistance);
                default:
                    return target.position - target.forward * FollowDistance + Vector3.up * FollowHeight;
            }
        }

        protected virtual void LookAtTarget()
        {
            if (mode == Mode.AttachTo)
                transform.rotation = target.rotation;
            else
                transform.rotation = Quaternion.LookRotation(target.position - transform.position);
        }
    }
}
