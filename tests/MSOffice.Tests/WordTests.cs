/*
 * Builds .docx packages around a caller-given body and checks OoxDocxDocument's HTML, thumbnail
 * and index. Each package carries the same extras: bullet and decimal numbering, a default header,
 * an image, an external link, a script link and SmartArt data. The helpers P and R build
 * paragraphs and runs, and CreateDocument is also used by the ofc and form tests. Convert replaces
 * the package path in the index with FILE so links can be compared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MSOffice.Word2007;
using Xunit;

namespace MSOffice.Tests
{
    public class WordTests
    {
        /// <summary>
        /// Declares every prefix the body, header, numbering and diagram parts use: w, r, wp, a,
        /// pic and dgm.
        /// </summary>
        const string NS = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"" + TestPackage.R + "\" " +
            "xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" " +
            "xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:dgm=\"http://schemas.openxmlformats.org/drawingml/2006/diagram\"";

        internal static string P(string content, int numId = 0)
        {
            // A numId of 0 adds no numbering. Id 1 maps to abstract 0 (bullet) and id 2 to
            // abstract 1 (decimal) through the num entries written in CreateDocument.
            string numPr = numId == 0 ? "" : "<w:pPr><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"" + numId + "\"/></w:numPr></w:pPr>";
            return "<w:p>" + numPr + content + "</w:p>";
        }

        internal static string R(string text, string rPr = "")
        {
            // xml:space="preserve" keeps leading spaces, so " it" stays " it" in the expected <i>
            // it</i>.
            return "<w:r><w:rPr>" + rPr + "</w:rPr><w:t xml:space=\"preserve\">" + text + "</w:t></w:r>";
        }

        static string Abstract(int id, string format)
        {
            // Only level 0 is defined, which matches the ilvl 0 that P always writes.
            return "<w:abstractNum w:abstractNumId=\"" + id + "\"><w:lvl w:ilvl=\"0\"><w:numFmt w:val=\"" + format + "\"/></w:lvl></w:abstractNum>";
        }

        static string Num(int id, int abstractId)
        {
            return "<w:num w:numId=\"" + id + "\"><w:abstractNumId w:val=\"" + abstractId + "\"/></w:num>";
        }

        /// <summary>Writes a .docx whose body is the given paragraphs and tables.</summary>
        internal static TestPackage CreateDocument(string body)
        {
            TestPackage pkg = new TestPackage("docx");
            // The body always ends with a section whose default header is rId4, so "Header text"
            // follows the caller's content.
            var doc = pkg.Main("/word/document.xml", "<w:document " + NS + "><w:body>" + body +
                "<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId4\"/></w:sectPr></w:body></w:document>",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
            pkg.Part("/word/numbering.xml", "<w:numbering " + NS + ">" + Abstract(0, "bullet") + Abstract(1, "decimal") +
                Num(1, 0) + Num(2, 1) + "</w:numbering>");
            pkg.Part("/word/header1.xml", "<w:hdr " + NS + ">" + P(R("Header text")) + "</w:hdr>",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml");
            pkg.Part("/word/media/image1.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            // rId1 numbering, rId2 external link, rId3 image, rId4 header, rId5 script link, rId6
            // diagram data.
            TestPackage.Rel(doc, "rId1", "numbering", "numbering.xml");
            TestPackage.Rel(doc, "rId2", "hyperlink", "http://example.com/", true);
            TestPackage.Rel(doc, "rId3", "image", "media/image1.png");
            TestPackage.Rel(doc, "rId4", "header", "header1.xml");
            TestPackage.Rel(doc, "rId5", "hyperlink", "javascript:alert(1)", true);
            pkg.Part("/word/diagrams/data1.xml", "<dgm:dataModel " + NS + "><dgm:ptLst><dgm:pt><dgm:t><a:p><a:r><a:t>Plan</a:t></a:r></a:p></dgm:t></dgm:pt>" +
                "<dgm:pt><dgm:t><a:p><a:r><a:t>Do &amp; check</a:t></a:r></a:p></dgm:t></dgm:pt></dgm:ptLst></dgm:dataModel>");
            TestPackage.Rel(doc, "rId6", "diagramData", "diagrams/data1.xml");
            pkg.Save();
            return pkg;
        }

        /// <summary>
        /// The extent is in EMU, at 9525 per pixel: 1905000 / 9525 = 200 and 952500 / 9525 = 100,
        /// the width and height expected in the img tag. descr is empty, so the alt text expected
        /// is the name, Logo.
        /// </summary>
        static readonly string Image = "<w:r><w:drawing><wp:inline><wp:extent cx=\"1905000\" cy=\"952500\"/><wp:docPr id=\"1\" name=\"Logo\" descr=\"\"/>" +
            "<a:graphic><a:graphicData><pic:pic><pic:blipFill><a:blip r:embed=\"rId3\"/></pic:blipFill></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";

        static string[] Convert(string body)
        {
            using (TestPackage pkg = CreateDocument(body))
            {
                string[] result = pkg.Convert(new OoxDocxDocument());
                // Only the index is changed: the package path becomes FILE.
                return new string[] { result[0], result[1], result[2].Replace(pkg.Path, "FILE") };
            }
        }

        [Fact]
        public void ConvertsDocumentToHtmlThumbnailAndIndex()
        {
            // Bookmark "intro" has id 0, so it becomes anchor bmid_0. The control refers to rId9,
            // which has no relationship, and adds nothing before the paragraph's <br />.
            string[] result = Convert(
                P("<w:bookmarkStart w:id=\"0\" w:name=\"intro\"/>" + R("Bold &lt;b&gt;", "<w:b/>") + R(" it", "<w:i/>") + R(" un", "<w:u w:val=\"single\"/>") +
                "<w:r><w:object><w:control r:id=\"rId9\"/></w:object></w:r>") +
                P("<w:hyperlink r:id=\"rId2\">" + R("external") + "</w:hyperlink>" + "<w:hyperlink w:anchor=\"intro\">" + R("back") + "</w:hyperlink>") +
                P(R("bullet"), 1) + P(R("number"), 2) +
                "<w:tbl><w:tr><w:tc><w:tcPr><w:tcW w:w=\"1500\"/></w:tcPr>" + P(R("cell A")) + "</w:tc><w:tc>" + P("") + "</w:tc></w:tr></w:tbl>" +
                P(R("Image: ") + Image));
            string html = result[0];
            Assert.Contains("<a name=\"bmid_0\"></a><b>Bold &lt;b&gt;</b><i> it</i><u> un</u><br />", html);
            Assert.Contains("<a href=\"http://example.com/\">external</a><a href=\"#bmid_0\">back</a>", html);
            Assert.Matches("<ul>\\s*<li>bullet</li>\\s*</ul><ol>\\s*<li>number</li>\\s*</ol>", html);
            Assert.Matches("<td width=\"100\">cell A<br /></td><td width=\"0\"><br /></td>", html);
            Assert.Matches("<img src=\"[^\"]+image1.png\" width=\"200\" height=\"100\" alt=\"Logo\" />", html);
            // The header is written once, after the image paragraph, where the only section ends.
            Assert.True(html.IndexOf("Image:") < html.IndexOf("Header text"));
            Assert.Single(Regex.Matches(html, "Header text"));
            // The thumbnail joins the run texts unescaped and without markup.
            Assert.Contains("Bold <b> it un", result[1]);
            Assert.Contains("cell A", result[1]);
            // Each bookmark becomes an index item: its name is the title, and the link is the file
            // plus #bmid_ and its id.
            Assert.Contains("<title>intro</title>", result[2]);
            Assert.Contains("<link>FILE#bmid_0</link>", result[2]);
        }

        [Fact]
        public void ConsecutiveNumberedParagraphsShareOneList()
        {
            string html = Convert(P(R("a"), 1) + P(R("b"), 1) + P(R("c"), 2) + P(R("plain")) + P(R("d"), 2))[0];
            // Paragraphs with the same numId share a list. A change of numId closes it and opens
            // the other kind. A plain paragraph closes the list, and the next numbered paragraph
            // opens a new one.
            Assert.Matches("<ul>\\s*<li>a</li><li>b</li>\\s*</ul><ol>\\s*<li>c</li>\\s*</ol>plain<br /><ol>\\s*<li>d</li>\\s*</ol>", html);
        }

        [Fact]
        public void AnchorLinkMeetsItsBookmarkId()
        {
            string html = Convert(
                P("<w:bookmarkStart w:id=\"0\" w:name=\"first\"/>" + R("one")) +
                P("<w:hyperlink w:anchor=\"second\">" + R("to second") + "</w:hyperlink>") +
                P("<w:bookmarkStart w:id=\"1\" w:name=\"second\"/>" + R("two")) +
                P("<w:hyperlink w:anchor=\"missing\">" + R("nowhere") + "</w:hyperlink>"))[0];
            // The link meets a bookmark defined after it. An anchor with no bookmark is written as
            // plain text.
            Assert.Contains("<a href=\"#bmid_1\">to second</a>", html);
            Assert.Contains("<a name=\"bmid_1\"></a>two", html);
            Assert.Contains("<br />nowhere<br />", html);
        }

        [Fact]
        public void SectionHeaderIsWrittenWhereTheSectionEnds()
        {
            // The first section declares both a default and a first-page header. The expected
            // output still has one header per section: one after "end of one" and one after the
            // closing section.
            string html = Convert(
                "<w:p><w:pPr><w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId4\"/><w:headerReference w:type=\"first\" r:id=\"rId4\"/></w:sectPr></w:pPr>" +
                R("end of one") + "</w:p>" + P(R("section two")))[0];
            Assert.Matches("end of one<br />Header text<br />section two<br />Header text<br />", html);
        }

        [Fact]
        public void ThumbnailStopsPastTheLimit()
        {
            string line = new string('x', 100);
            // 30 paragraphs of 100 characters: 10 make 1000, which is under 1024, and the 11th
            // brings it to 1100. The thumbnail stops after that paragraph, so its length falls
            // between 1025 and 1124 once line ends are removed, and "last" is never reached.
            string[] result = Convert(string.Concat(System.Linq.Enumerable.Repeat(P(R(line)), 30)) + P(R("last")));
            Assert.Contains("last", result[0]);
            Assert.DoesNotContain("last", result[1]);
            Assert.InRange(result[1].Replace("\r", "").Replace("\n", "").Length, 1025, 1124);
        }

        [Fact]
        public void SmartArtTextsEndWithABreakInTheHtmlAndANewLineInTheThumbnail()
        {
            // The diagram points at rId6, and its text comes from the points in the data part.
            string[] result = Convert(P("<w:r><w:drawing><wp:inline><a:graphic><a:graphicData><dgm:relIds r:dm=\"rId6\"/></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>"));
            Assert.Contains("Plan<br />Do &amp; check<br />", result[0]);
            // Carriage returns are stripped so the check holds for either line ending.
            Assert.Contains("Plan\nDo & check\n", result[1].Replace("\r", ""));
        }

        [Fact]
        public void ScriptLinkIsWrittenAsPlainText()
        {
            string html = Convert(P("<w:hyperlink r:id=\"rId5\">" + R("evil") + "</w:hyperlink>"))[0];
            // The text stays, followed by its break, but no anchor is written for the javascript:
            // target.
            Assert.Contains("evil<br />", html);
            Assert.DoesNotContain("<a href", html);
        }
    }
}
