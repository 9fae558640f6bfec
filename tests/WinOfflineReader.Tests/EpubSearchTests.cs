using System.Collections.Generic;
using System.Reflection;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    // Searching a book: the chapter title each search result carries (ePubChapterTitle), and ConvertToPlainText.StripHTML.
    // Epub.ePubSearch does not load under Mono: its result type ePubSearchModel holds WPF TextBlock and Visibility properties,
    // so neither new ePubSearch() nor its search runs here. ePubSearchView strips the chapters with its own private method;
    // StripHTML is what the bookshelf uses on book descriptions.
    [Collection("Reader state")]
    public class EpubSearchTests
    {
        // An open book with three chapters: the TOC names the first by file, the second only with a fragment, the third not at all.
        [Theory]
        [InlineData(0, true, "Chapter One")]
        [InlineData(1, true, "Chapter Two")]
        [InlineData(2, true, "notes")]
        [InlineData(2, false, "Text/notes.xhtml")]
        public void SearchResultsTakeTheChapterTitleFromTheToc(int chapter, bool tocBuilt, string expected)
        {
            typeof(EPUBModel).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EPUBModel.Instance.Spine = new Dictionary<int, OPFItem>
            {
                { 0, new OPFItem("chap1", "/book/OEBPS/Text/ch1.xhtml", "Text/ch1.xhtml") },
                { 1, new OPFItem("chap2", "/book/OEBPS/Text/ch2.xhtml", "Text/ch2.xhtml") },
                { 2, new OPFItem("notes", "/book/OEBPS/Text/notes.xhtml", "Text/notes.xhtml") },
            };
            if (tocBuilt)
                EPUBModel.Instance.tocList = new List<NavPoint>
                {
                    new NavPoint { Title = "Chapter One", Source = "Text/ch1.xhtml" },
                    new NavPoint { Title = "Chapter Two", Source = "Text/ch2.xhtml#start" },
                };

            Assert.Equal(expected, ePubChapterTitle.Instance.getChapterTitle(chapter));
        }

        [Theory]
        [InlineData("Hello <b>world</b>", "Hello world")]
        [InlineData("one<!-- a\nnote -->two", "onetwo")]
        [InlineData("line\r\n  two", "line two")]
        [InlineData("<style>p { color: red }</style>Text", "Text")]
        public void StripHtmlKeepsOnlyTheText(string html, string text)
        {
            Assert.Equal(text, ConvertToPlainText.StripHTML(html));
        }

        [Theory]
        [InlineData("Tom &amp; Jerry", "Tom & Jerry")]
        [InlineData("&lt;b&gt;", "<b>")]
        [InlineData("&#8220;Hi&#8221;", "\u201cHi\u201d")]
        [InlineData("1&#43;1", "1+1")]
        [InlineData("caf&#233;", "caf\u00e9")]
        [InlineData("&Eacute;cole &Iacute;ndice", "\u00c9cole \u00cdndice")]
        [InlineData("&#352;koda &#338;uvre", "\u0160koda \u0152uvre")]
        [InlineData("two&nbsp;words", "two words")]
        [InlineData("9&#8211;5&#x00A0;daily&emsp;now", "9\u20135 daily now")]
        public void StripHtmlDecodesEntities(string html, string text)
        {
            Assert.Equal(text, ConvertToPlainText.StripHTML(html));
        }
    }
}
