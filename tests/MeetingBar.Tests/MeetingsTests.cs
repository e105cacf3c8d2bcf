using MeetingBar.Universals;
using Xunit;

namespace MeetingBar.Tests
{
    public class MeetingsTests
    {
        const string Ns = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";

        [Fact]
        public void HtmlConverter_WritesParagraphsAndEachFormatting()
        {
            string xaml = "<FlowDocument PagePadding=\"5,0,5,0\" " + Ns + "><Paragraph>"
                + "<Run FontWeight=\"Bold\" FontSize=\"16\">A&amp;B</Run>"
                + "<Run FontStyle=\"Italic\">i</Run>"
                + "<Run><Run.TextDecorations><TextDecoration Location=\"Underline\" /></Run.TextDecorations>u</Run>"
                + "<Run FontWeight=\"Normal\" TextDecorations=\"Underline\">n</Run><LineBreak />"
                + "</Paragraph><Paragraph FontSize=\"9.5\"><Bold>b</Bold><Italic>c</Italic><Underline>d</Underline></Paragraph></FlowDocument>";

            Assert.Equal("<div><p>"
                + "<span style=\"font-weight:bold;font-size:16px;\">A&amp;B</span>"
                + "<span style=\"font-style:italic;\">i</span>"
                + "<span style=\"text-decoration:underline;\">u</span>"
                + "<span style=\"font-weight:normal;text-decoration:underline;\">n</span><br />"
                + "</p><p style=\"font-size:9.5px;\"><span style=\"font-weight:bold;\">b</span><span style=\"font-style:italic;\">c</span>"
                + "<span style=\"text-decoration:underline;\">d</span></p></div>",
                HtmlConverter.ConvertXamlToHtml(xaml, false));
        }

        [Fact]
        public void HtmlConverter_WritesImagesAndFullDocument()
        {
            string xaml = "<FlowDocument " + Ns + "><Paragraph><InlineUIContainer>"
                + "<Image Source=\"http://127.0.0.1/Files/A.png\" Width=\"40\" Stretch=\"Fill\" /></InlineUIContainer>"
                + "<InlineUIContainer><Image><Image.Source><BitmapImage UriSource=\"http://127.0.0.1/b.jpg\" /></Image.Source></Image>"
                + "</InlineUIContainer></Paragraph></FlowDocument>";

            Assert.Equal("<html><body><div><p><img src=\"http://127.0.0.1/Files/A.png\" width=\"40\" /><img src=\"http://127.0.0.1/b.jpg\" /></p></div></body></html>",
                HtmlConverter.ConvertXamlToHtml(xaml, true));
            Assert.Equal(string.Empty, HtmlConverter.ConvertXamlToHtml("", false));
        }

        [Fact]
        public void TimeSource_ListsHoursAndMinutesFromStart()
        {
            Assert.Equal(new[] { "22", "23", "24" }, TimeSource.SetHours(22));
            Assert.Empty(TimeSource.SetHours(25));
            Assert.Equal(new[] { "55", "56", "57", "58", "59" }, TimeSource.SetMinutes(55));
            Assert.Equal(60, TimeSource.SetMinutes(0).Count);
        }
    }
}
