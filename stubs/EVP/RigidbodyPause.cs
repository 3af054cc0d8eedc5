// Stand-in for Edy's Vehicle Physics (EVP) RigidbodyPause: empty component (pauses nothing; only found and destroyed by the game).
using UnityEngine;

namespace EVP
{
    public class RigidbodyPause : MonoBehaviour
    {
    }
}
