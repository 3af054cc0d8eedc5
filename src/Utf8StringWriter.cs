using System.IO;
using System.Text;

/// <summary>
/// A StringWriter that reports UTF-8, so the XML declaration written through it says utf-8 instead
/// of utf-16.
/// </summary>
public class Utf8StringWriter : StringWriter
{
    public override Encoding Encoding
    {
        get { return Encoding.UTF8; }
    }
}
