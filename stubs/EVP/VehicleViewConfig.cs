// Stand-in for Edy's Vehicle Physics (EVP) VehicleViewConfig: empty component (no view settings; only found and destroyed by the game).
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig : MonoBehaviour
    {
    }
}
