// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (Unity UI), plain: a colour on a
// RectTransform; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
