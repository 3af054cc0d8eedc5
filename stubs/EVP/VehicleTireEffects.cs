// Stand-in for Edy's Vehicle Physics (EVP) VehicleTireEffects: empty component (no tire marks or smoke; only found and destroyed by the game).
using UnityEngine;

namespace EVP
{
    public class VehicleTireEffects : MonoBehaviour
    {
    }
}
