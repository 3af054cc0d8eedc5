// Stand-in for Easy Touch Controls' ETCTouchPad: the touch pad control's object (the game only
// moves its transform); the pad's value is the ETCInput axis "TouchPad".
using UnityEngine;

public class ETCTouchPad : MonoBehaviour
{
}
