// Stand-in for UnityEngine's immediate-mode GUI (Unity engine): GUI, GUILayout, GUISkin, GUIStyle,
// GUIStyleState, GUILayoutOption, FontStyle, TextAnchor. Plain: nothing is drawn; each label and
// button is recorded in GUI.drawn (stand-in extra), and a button reports a press the host set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public bool wordWrap;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { wordWrap = true, normal = new GUIStyleState { textColor = Color.white } };
        public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter, normal = new GUIStyleState { textColor = Color.white } };
    }

    public sealed class GUILayoutOption
    {
        internal readonly bool isWidth;
        internal readonly float value;

        internal GUILayoutOption(bool isWidth, float value)
        {
            this.isWidth = isWidth;
            this.value = value;
        }
    }

    public class GUI
    {
        /// <summary>Stand-in extra: one drawn control.</summary>
        public class Drawn
        {
            public string control;
            public Rect position;
            public string text;
            public GUIStyle style;
        }

        /// <summary>Stand-in extra: every label and button drawn so far (the host or a test clears it).</summary>
        public static readonly List<Drawn> drawn = new List<Drawn>();

        public static GUISkin skin { get; set; } = new GUISkin();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            drawn.Add(new Drawn { control = "Label", position = position, text = text, style = style });
        }
    }

    public class GUILayout
    {
        /// <summary>Stand-in extra: the text of the button the host pressed; the next Button drawn with
        /// that text returns true once.</summary>
        public static string pressedButton;

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(true, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(false, height);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.drawn.Add(new GUI.Drawn { control = "Label", position = Layout(options), text = text, style = style });
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.drawn.Add(new GUI.Drawn { control = "Button", position = Layout(options), text = text, style = style });
            if (pressedButton != null && pressedButton == text)
            {
                pressedButton = null;
                return true;
            }
            return false;
        }

        private static Rect Layout(GUILayoutOption[] options)
        {
            Rect rect = new Rect();
            foreach (GUILayoutOption option in options)
            {
                if (option.isWidth)
                {
                    rect.width = option.value;
                }
                else
                {
                    rect.height = option.value;
                }
            }
            return rect;
        }
    }
}
