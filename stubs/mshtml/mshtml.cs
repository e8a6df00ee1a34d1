// Stand-in for the mshtml COM library (the HTML document of Internet Explorer), which does not
// exist here. It works on the HTML text written to it: getElementById finds the element whose id
// attribute matches and innerHTML is the text between its start tag and its matching end tag.
using System.Text;
using System.Text.RegularExpressions;

namespace mshtml
{
    public interface IHTMLElement
    {
        string innerHTML { get; }
    }

    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
    }

    public class HTMLDocumentClass : IHTMLDocument2
    {
        private readonly StringBuilder html = new StringBuilder();

        public void write(params object[] psarray)
        {
            foreach (object part in psarray)
                html.Append(part);
        }

        /// <summary>
        /// The first element with this id, or null.
        /// </summary>
        public IHTMLElement getElementById(string v)
        {
            string text = html.ToString();
            Match start = Regex.Match(text, "<([A-Za-z][A-Za-z0-9]*)\\b[^>]*\\bid\\s*=\\s*([\"']?)" + Regex.Escape(v) + "\\2(?=[\\s>/])[^>]*>", RegexOptions.IgnoreCase);
            if (!start.Success)
                return null;
            string tag = start.Groups[1].Value;
            int from = start.Index + start.Length;
            int depth = 1;
            Regex tags = new Regex("<(/?)" + tag + "\\b[^>]*>", RegexOptions.IgnoreCase);
            for (Match m = tags.Match(text, from); m.Success; m = m.NextMatch())
            {
                depth += m.Groups[1].Value == "/" ? -1 : 1;
                if (depth == 0)
                    return new HTMLElement(text.Substring(from, m.Index - from));
            }
            return new HTMLElement(text.Substring(from));
        }
    }

    class HTMLElement : IHTMLElement
    {
        public HTMLElement(string innerHTML)
        {
            this.innerHTML = innerHTML;
        }

        public string innerHTML { get; private set; }
    }
}
