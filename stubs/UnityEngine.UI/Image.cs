// Stand-in for UnityEngine.UI's Image (Unity UI), plain: a sprite, a colour and a fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
