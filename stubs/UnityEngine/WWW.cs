// Stand-in for UnityEngine's WWW (Unity engine), plain: only the static URL escaping.
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        private const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        /// <summary>
        /// As Unity's: the UTF-8 bytes, a space as '+', control, non-ASCII and reserved characters as
        /// %xx (lower-case hex); letters, digits and -_.*()~ stay.
        /// </summary>
        public static string EscapeURL(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }
    }
}
