using System.Windows;
using System.Windows.Controls;

namespace WinOfflineReader.Utils.HTMLconvert
{
    /// <summary>
    /// Kinds of token produced while scanning HTML, from the markup text they stand for.
    /// </summary>
    internal enum HtmlTokenType
    {
         OpeningTagStart,		// <
         ClosingTagStart,		// </
         TagEnd,				// >
         EmptyTagEnd,			// />
         EqualSign,				// =
         Name,					// name:aaaa name=
         Atom,					// "...." or some realy text
         Text,					// text
         Comment,				// <!--	-->
         /// <summary>
         /// Never appears in the input; it marks the end of the token stream.
         /// </summary>
         EOF,					// end of file, used internaly
    }
}
