// Stand-in for UnityEngine.UI's ScrollRect (Unity UI), plain: its content and scrollbars; it does not
// scroll anything itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;

        public Scrollbar horizontalScrollbar;

        public Scrollbar verticalScrollbar;
    }
}
