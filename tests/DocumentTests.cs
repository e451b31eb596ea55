/*
 * Drives the screen's PREVIEW and SEARCH events with a session filtered to buyer B02, then follows
 * what the page hands on: the written document file, the document handler query in the viewer
 * iframe, or the export link. Each test pulls that target out of the page with a regex, so the
 * page markup must keep these exact patterns.
 */
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Ixlelin.Framework.UI;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
    public class DocumentTests : Site
    {
        /// <summary>
        /// The query ends with an empty event value, so each test appends the event it fires, as in
        /// Session + "PREVIEW".
        /// </summary>
        private const string Session = "ZZLiveBlock=LB0001&Txt_PPODTLM_BUYER_CODE=B02&ZZEventStatus=";

        [Fact]
        public void PreviewWritesTheDocumentAndHandsItToTheViewer()
        {
            string page = Screen(Session + "PREVIEW");

            // The viewer call's third argument is a URL-encoded path, and decoding it gives the
            // file on disk that the preview wrote.
            string file = WebUtility.UrlDecode(Regex.Match(page, "<script>llViewer\\('','UID22007A','([^']+)'\\);</script>").Groups[1].Value);
            Assert.Contains("<td>PO2602</td><td>2</td><td>B02</td>", File.ReadAllText(file));
            Assert.Contains(">Export Xls</button>", page);
        }

        [Fact]
        public void FileViewerModeShowsOnlyTheDocument()
        {
            string page = Screen("lnk_FILE_Viewer=Y&" + Session + "PREVIEW");

            Assert.DoesNotContain("<table class=form>", page);
            // With lnk_FILE_Viewer=Y the page embeds the document in an iframe, and the
            // HTML-decoded iframe query is replayed directly against the document handler.
            string source = WebUtility.HtmlDecode(Regex.Match(page, "<iframe id=ZZDocViewer src='PrintableDocument.ashx\\?([^']+)'").Groups[1].Value);
            Assert.Contains("<td>PO2602</td><td>1</td><td>B02</td>", Get(new PrintableDocumentHandler(), "UPl/PrintableDocument.ashx", source));
        }

        [Fact]
        public void ExportsTheSearchResultAsASpreadsheet()
        {
            string page = Screen(Session + "SEARCH");

            // The link sits inside an HTML-escaped window.open call, so quotes appear as &#39; and
            // separators as &amp;. The lazy group stops at the closing quote, and HtmlDecode turns
            // &amp; back into &.
            string link = WebUtility.HtmlDecode(Regex.Match(page, "window.open\\(&#39;../UPl/PrintableDocument.ashx\\?([^&]+(&amp;[^&]+)*?)&#39;\\)").Groups[1].Value);
            string sheet = Get(new PrintableDocumentHandler(), "UPl/PrintableDocument.ashx", link);
            // Context holds the request that Get ran last, so this is the handler's content type,
            // not the screen's.
            Assert.Equal("application/vnd.ms-excel", Context.Response.ContentType);
            Assert.Contains("<th>PO No.</th>", sheet);
            Assert.Contains("<td>PO2602</td><td>2</td><td>B02</td>", sheet);
        }
    }
}
