using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Turns the FlowDocument XAML that XamlWriter.Save writes for a RichTextBox into HTML:
    /// sections and paragraphs, spans and runs with bold, italic, underline and font size, line
    /// breaks and images. Other elements give only their content.
    /// </summary>
    public static class HtmlConverter
    {
        public static string ConvertXamlToHtml(string xamlString, bool asFullDocument)
        {
            if (string.IsNullOrEmpty(xamlString))
            {
                return string.Empty;
            }
            XElement root = XElement.Parse(xamlString, LoadOptions.PreserveWhitespace);
            StringBuilder html = new StringBuilder();
            if (asFullDocument)
            {
                html.Append("<html><body>");
            }
            WriteElement(root, html);
            if (asFullDocument)
            {
                html.Append("</body></html>");
            }
            return html.ToString();
        }

        private static void WriteElement(XElement element, StringBuilder html)
        {
            string name = element.Name.LocalName;
            string tag = null;
            switch (name)
            {
                case "FlowDocument":
                case "Section":
                    tag = "div";
                    break;
                case "Paragraph":
                    tag = "p";
                    break;
                case "Span":
                case "Run":
                case "Bold":
                case "Italic":
                case "Underline":
                case "Hyperlink":
                    tag = "span";
                    break;
                case "LineBreak":
                    html.Append("<br />");
                    return;
                case "Image":
                    WriteImage(element, html);
                    return;
            }
            // Property elements such as Run.TextDecorations are read as styles, not content.
            if (name.Contains("."))
            {
                return;
            }
            string style = GetStyle(element);
            if (tag != null)
            {
                html.Append("<").Append(tag);
                if (style.Length > 0)
                {
                    html.Append(" style=\"").Append(style).Append("\"");
                }
                html.Append(">");
            }
            XAttribute text = element.Attribute("Text");
            if (name == "Run" && text != null)
            {
                html.Append(Encode(text.Value));
            }
            foreach (XNode node in element.Nodes())
            {
                if (node is XText)
                {
                    html.Append(Encode(((XText)node).Value));
                }
                else if (node is XElement)
                {
                    WriteElement((XElement)node, html);
                }
            }
            if (tag != null)
            {
                html.Append("</").Append(tag).Append(">");
            }
        }

        private static void WriteImage(XElement image, StringBuilder html)
        {
            // The source is an attribute, or a BitmapImage's UriSource in an Image.Source element.
            string src = (string)image.Attribute("Source")
                ?? image.Descendants().Select(d => (string)d.Attribute("UriSource")).FirstOrDefault(s => s != null);
            html.Append("<img src=\"").Append(Encode(src ?? string.Empty)).Append("\"");
            foreach (string size in new[] { "Width", "Height" })
            {
                XAttribute value = image.Attribute(size);
                if (value != null)
                {
                    html.Append(" ").Append(size.ToLowerInvariant()).Append("=\"").Append(Encode(value.Value)).Append("\"");
                }
            }
            html.Append(" />");
        }

        private static string GetStyle(XElement element)
        {
            string name = element.Name.LocalName;
            StringBuilder css = new StringBuilder();
            string weight = (string)element.Attribute("FontWeight") ?? (name == "Bold" ? "Bold" : null);
            if (weight != null)
            {
                bool bold = weight.Contains("Bold") || weight == "Black" || weight == "Heavy";
                css.Append("font-weight:").Append(bold ? "bold" : "normal").Append(";");
            }
            string fontStyle = (string)element.Attribute("FontStyle") ?? (name == "Italic" ? "Italic" : null);
            if (fontStyle != null)
            {
                css.Append("font-style:").Append(fontStyle.ToLowerInvariant()).Append(";");
            }
            double size;
            if (double.TryParse((string)element.Attribute("FontSize"), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
                css.Append("font-size:").Append(size.ToString("0.##", CultureInfo.InvariantCulture)).Append("px;");
            }
            // Underline comes as an attribute, as a TextDecoration inside a property element, or
            // from an Underline element.
            string decorations = (string)element.Attribute("TextDecorations") ?? string.Empty;
            bool underline = name == "Underline" || decorations.Contains("Underline")
                || element.Elements().Where(e => e.Name.LocalName.EndsWith(".TextDecorations"))
                    .Descendants().Any(d => (string)d.Attribute("Location") == "Underline");
            if (underline)
            {
                css.Append("text-decoration:underline;");
            }
            return css.ToString();
        }

        private static string Encode(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
