// Stand-in for I2 Localization's Localize component (I2.Loc): the game only uses its nested enum of
// case changes applied to a translated term.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public enum TermModification
        {
            DontModify,
            ToUpper,
            ToLower,
            ToUpperFirst,
            ToTitle
        }
    }
}
