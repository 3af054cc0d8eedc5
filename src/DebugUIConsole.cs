/*
 * Collects lines of text and shows them in a Text component: static Log calls append to the
 * singleton's StringBuilder, and each Update, Draw copies that buffer into the text and starts an
 * empty one, so the display holds only what was logged since the previous draw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

[RequireComponent(typeof(Text))]
public class DebugUIConsole : MonoBehaviourSingleton<DebugUIConsole>
{

    protected Text text;
    private StringBuilder sb;

    protected virtual void Awake()
    {
        text = GetComponent<Text>();
    }

    private void Update()
    {
        Draw();
    }

    private void Draw()
    {
        if(text == null)
        {
            return;
        }

        if(sb == null)
        {
            sb = new StringBuilder(string.Empty);
        }

        text.text = sb.ToString();
        sb = new StringBuilder(string.Empty);
    }

    public static void Log(object message)
    {
        // Null becomes an empty line; with no args the text is appended unformatted, so braces in
        // it are not read as format items.
        Log(message != null ? message.ToString() : string.Empty);
    }

    public static void Log(string message, params object[] args)
    {
        if(instance == null)
        {
            return;
        }

        if(instance.sb == null)
        {
            instance.sb = new StringBuilder(string.Empty);
        }

        if(args.Length > 0)
        {
            instance.sb.AppendLine(string.Format(message, args));
        }
        else
        {
            instance.sb.AppendLine(message);
        }
    }
}
