// Stand-in for UnityEngine.UI's Text (Unity UI), plain: the text and its font settings; the preferred
// height is lines x fontSize x lineSpacing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        /// <summary>Never null: setting null gives an empty text, as Unity.</summary>
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

        public int fontSize = 14;

        public float lineSpacing = 1f;

        public TextAnchor alignment = TextAnchor.UpperLeft;

        public virtual float preferredHeight
        {
            get { return m_Text.Length == 0 ? 0f : m_Text.Split('\n').Length * fontSize * lineSpacing; }
        }
    }
}
