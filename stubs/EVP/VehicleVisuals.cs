// Stand-in for Edy's Vehicle Physics (EVP) VehicleVisuals: empty component (no wheel/steering visuals; only found and destroyed by the game).
using UnityEngine;

namespace EVP
{
    public class VehicleVisuals : MonoBehaviour
    {
    }
}
