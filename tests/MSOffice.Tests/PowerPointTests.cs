/*
 * Builds a two-slide presentation and checks OoxPptxDocument on it. The HTML gets slide anchors
 * sld_N with headings スライドN, links, a picture and a table. The thumbnail is plain unescaped text,
 * and the index XML has one item per slide. Further tests check progress events, Shift_JIS output
 * files, the refusal of a script link, and Cleanup deleting extracted pictures. The source package
 * is checked to be unchanged by conversion.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MSOffice.PowerPoint2007;
using Xunit;

namespace MSOffice.Tests
{
    public class PowerPointTests
    {
        /// <summary>
        /// Declares the p, a and r prefixes used by every part built here.
        /// </summary>
        const string NS = "xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\" " +
            "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"" + TestPackage.R + "\"";

        /// <summary>
        /// rPr goes before a:t, where run properties belong, so a bold or link property applies to
        /// that run's text.
        /// </summary>
        static string Run(string text, string rPr = "")
        {
            return "<a:r>" + rPr + "<a:t>" + text + "</a:t></a:r>";
        }

        /// <summary>
        /// Passing "&lt;a:endParaRPr/&gt;" gives a paragraph with no run, which is how the empty
        /// table cell is made.
        /// </summary>
        static string Cell(string paragraph)
        {
            return "<a:tc><a:txBody><a:bodyPr/><a:p>" + paragraph + "</a:p></a:txBody></a:tc>";
        }

        /// <summary>
        /// Slide 1: bold linked text holding "&lt;", a script link, a picture with descr="" and a
        /// table with a plain cell and an empty one. Slide 2: plain text.
        /// </summary>
        internal static TestPackage CreatePresentation()
        {
            TestPackage pkg = new TestPackage("pptx");
            var pres = pkg.Main("/ppt/presentation.xml", "<p:presentation " + NS + "><p:sldIdLst>" +
                "<p:sldId id=\"256\" r:id=\"rId1\"/><p:sldId id=\"257\" r:id=\"rId2\"/></p:sldIdLst></p:presentation>");
            var layout = pkg.Part("/ppt/slideLayouts/slideLayout1.xml", "<p:sldLayout " + NS + "><p:cSld><p:spTree/></p:cSld></p:sldLayout>");
            // The first run is bold and linked through rId3. The second links through rId4 to a
            // javascript: target. The picture's descr is present but empty.
            var slide1 = pkg.Part("/ppt/slides/slide1.xml", "<p:sld " + NS + "><p:cSld><p:spTree>" +
                "<p:sp><p:txBody><a:p>" + Run("Quarterly &lt;plan&gt;", "<a:rPr b=\"1\"><a:hlinkClick r:id=\"rId3\"/></a:rPr>") +
                Run("evil", "<a:rPr><a:hlinkClick r:id=\"rId4\"/></a:rPr>") + "</a:p></p:txBody></p:sp>" +
                "<p:pic><p:nvPicPr><p:cNvPr id=\"4\" name=\"Image 1\" descr=\"\"/></p:nvPicPr>" +
                "<p:blipFill><a:blip r:embed=\"rId2\"/></p:blipFill></p:pic>" +
                "<p:graphicFrame><a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/table\">" +
                "<a:tbl><a:tr>" + Cell(Run("Plain cell")) + Cell("<a:endParaRPr/>") + "</a:tr></a:tbl>" +
                "</a:graphicData></a:graphic></p:graphicFrame>" +
                "</p:spTree></p:cSld></p:sld>");
            var slide2 = pkg.Part("/ppt/slides/slide2.xml", "<p:sld " + NS + "><p:cSld><p:spTree>" +
                "<p:sp><p:txBody><a:p>" + Run("Second slide") + "</a:p></p:txBody></p:sp></p:spTree></p:cSld></p:sld>");
            pkg.Part("/ppt/media/image1.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            TestPackage.Rel(pres, "rId1", "slide", "slides/slide1.xml");
            TestPackage.Rel(pres, "rId2", "slide", "slides/slide2.xml");
            // Slide1 has no rId1 and puts its layout at rId5, so its relationships have to be
            // found by id, not by position.
            TestPackage.Rel(slide1, "rId5", "slideLayout", "../slideLayouts/slideLayout1.xml");
            TestPackage.Rel(slide1, "rId2", "image", "../media/image1.png");
            // The target contains &, which has to come out as &amp; inside the href.
            TestPackage.Rel(slide1, "rId3", "hyperlink", "http://example.com/q?a=1&b=2", true);
            TestPackage.Rel(slide1, "rId4", "hyperlink", "javascript:alert(1)", true);
            TestPackage.Rel(slide2, "rId1", "slideLayout", "../slideLayouts/slideLayout1.xml");
            pkg.Save();
            return pkg;
        }

        [Fact]
        public void ConvertsSlidesToHtmlThumbnailAndIndex()
        {
            using (TestPackage pkg = CreatePresentation())
            {
                // Captured so the assertion after conversion can show that nothing was written
                // back to the package.
                byte[] before = File.ReadAllBytes(pkg.Path);
                OoxPptxDocument doc = new OoxPptxDocument();
                int progress = 0;
                // Keeps the last reported step and checks on every call that the maximum equals
                // the slide count.
                doc.NotifyProgress += delegate(int current, int max) { progress = current; Assert.Equal(2, max); };
                string[] result = pkg.Convert(doc, "http://search/");
                string html = result[0], thumbnail = result[1], xml = result[2];

                Assert.Equal(before, File.ReadAllBytes(pkg.Path));
                // The last reported step equals the number of slides.
                Assert.Equal(2, progress);
                // Slide headings count from 1.
                Assert.Contains("<a name=\"sld_1\"><strong>スライド1</strong></a>", html);
                Assert.Contains("<a name=\"sld_2\">", html);
                Assert.Contains("<a href=\"http://example.com/q?a=1&amp;b=2\"><b>Quarterly &lt;plan&gt;</b></a>", html);
                Assert.Contains("Plain cell", html);
                Assert.Contains("Second slide", html);
                Assert.Contains("スライド2", thumbnail);
                Assert.Contains("Quarterly <plan>", thumbnail);
                Assert.DoesNotContain("<b>", thumbnail);
                // The thumbnail keeps slide names and text but drops all markup, including
                // pictures.
                Assert.DoesNotContain("<img", thumbnail);
                Assert.Equal(2, Regex.Matches(xml, "<item>").Count);
                Assert.Contains("<link>" + pkg.Path + "#sld_2</link>", xml);
                // The URL base given to the conversion shows up unchanged as the urlbase attribute
                // of the index root.
                Assert.Contains("urlbase=\"http://search/\"", xml);
            }
        }

        [Fact]
        public void ScriptLinkIsWrittenAsPlainText()
        {
            string html = ConvertToHtml();
            Assert.Contains("evil", html);
            // The run's text is kept, but its javascript: target appears nowhere in the HTML.
            Assert.DoesNotContain("javascript", html);
        }

        [Fact]
        public void PictureWithEmptyDescrIsCopiedUnderItsPartName()
        {
            string html = ConvertToHtml();
            Match src = Regex.Match(html, "<img src=\"([^\"]+)\"");
            Assert.True(src.Success, html);
            // With descr empty, the extracted file is named after its part.
            Assert.EndsWith("image1.png", src.Groups[1].Value);
        }

        [Fact]
        public void EmptyTableCellGetsNonBreakingSpace()
        {
            string html = ConvertToHtml();
            // The empty cell gets &nbsp;, while the plain cell ends its paragraph with <br />.
            // Both cells are written with width 0.
            Assert.Matches("<td width=\"0\">\\s*&nbsp;\\s*</td>", html);
            Assert.Matches("<td width=\"0\">\\s*Plain cell<br />\\s*</td>", html);
        }

        [Fact]
        public void ToHtmlAndToThumbnailWriteFilesInShiftJis()
        {
            using (TestPackage pkg = CreatePresentation())
            {
                OoxPptxDocument doc = new OoxPptxDocument();
                Assert.True(doc.Open(pkg.Path));
                // The output files sit next to the package and are deleted in the finally block.
                string htmlPath = pkg.Path + ".html", textPath = pkg.Path + ".txt";
                try
                {
                    doc.ToHtml(htmlPath);
                    doc.ToThumbnail(textPath);
                    Encoding sjis = Encoding.GetEncoding("shift_jis");
                    Assert.Contains("<strong>スライド1</strong>", File.ReadAllText(htmlPath, sjis));
                    Assert.Contains("Second slide", File.ReadAllText(textPath, sjis));
                }
                finally
                {
                    doc.Close();
                    // Close and Cleanup run even when an assertion fails, so the extracted
                    // pictures don't outlive the test.
                    doc.Cleanup();
                    File.Delete(htmlPath);
                    File.Delete(textPath);
                }
            }
        }

        [Fact]
        public void CleanupDeletesTheExtractedPictures()
        {
            using (TestPackage pkg = CreatePresentation())
            {
                OoxPptxDocument doc = new OoxPptxDocument();
                Assert.True(doc.Open(pkg.Path));
                string html = null;
                ulong length = 0;
                doc.ToMemoryHtml(ref html, ref length);
                doc.Close();
                string picture = Regex.Match(html, "<img src=\"([^\"]+)\"").Groups[1].Value;
                Assert.True(File.Exists(picture), picture);
                doc.Cleanup();
                Assert.False(File.Exists(picture));
                // Cleanup removes the folder that held the picture, not just the file.
                Assert.False(Directory.Exists(Path.GetDirectoryName(picture)));
                // After Cleanup, the same object can open the package again and extract the
                // picture anew.
                Assert.Contains("<img", pkg.Convert(doc)[0]);
            }
        }

        static string ConvertToHtml()
        {
            using (TestPackage pkg = CreatePresentation())
            {
                // The package file is deleted on Dispose, after the HTML has been taken.
                return pkg.Convert(new OoxPptxDocument())[0];
            }
        }
    }
}
