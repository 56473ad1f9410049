/*
 * Builds a two-sheet workbook package and checks what OoxXlsxDocument makes of it: the HTML, the
 * tab-separated thumbnail and the index XML. Convert runs a full conversion on a fresh package. It
 * then strips line breaks with their surrounding whitespace from the HTML, so assertions can
 * compare one-line markup, and replaces the package path in the index with FILE. The smaller tests
 * pass their own first-sheet rows to cover columns past Z, the thumbnail length limit and a
 * shared-string index past the end of the table.
 */
using System.Linq;
using System.Text.RegularExpressions;
using MSOffice.Excel2007;
using Xunit;

namespace MSOffice.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Makes spreadsheetml the default namespace and binds the r prefix to the relationships
        /// namespace, so workbook, sheet and sst markup can be written unprefixed.
        /// </summary>
        const string NS = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + TestPackage.R + "\"";

        /// <summary>
        /// A null type leaves out the t attribute, so the converter sees a plain number cell:
        /// C("B3", null, "&lt;v&gt;7&lt;/v&gt;") gives &lt;c
        /// r="B3"&gt;&lt;v&gt;7&lt;/v&gt;&lt;/c&gt;.
        /// </summary>
        static string C(string address, string type, string content)
        {
            return "<c r=\"" + address + "\"" + (type == null ? "" : " t=\"" + type + "\"") + ">" + content + "</c>";
        }

        /// <summary>
        /// Sheet "First": shared strings (one rich text; the table also holds an si with no text),
        /// a number, a boolean, an inline string, a formula string, a skipped cell (B1) and row (2),
        /// an external link (B3), a link to the other sheet (C3) and a picture. Sheet "Second"
        /// holds A1 and B3, unlinked.
        /// </summary>
        internal static TestPackage CreateWorkbook(string firstRows = null)
        {
            TestPackage pkg = new TestPackage("xlsx");
            var book = pkg.Main("/xl/workbook.xml", "<workbook " + NS + "><sheets><sheet name=\"First\" sheetId=\"1\" r:id=\"rId1\"/>" +
                "<sheet name=\"Second\" sheetId=\"2\" r:id=\"rId2\"/></sheets></workbook>");
            // firstRows replaces only the rows of sheet1. The drawing and both hyperlink elements
            // stay, so they refer to B3 and C3 whatever cells the caller supplies.
            var sheet1 = pkg.Part("/xl/worksheets/sheet1.xml", "<worksheet " + NS + "><sheetData>" + (firstRows ??
                "<row r=\"1\">" + C("A1", "s", "<v>0</v>") + C("C1", "n", "<v>42.5</v>") + C("D1", "b", "<v>1</v>") +
                C("E1", "inlineStr", "<is><t>inline &amp; text</t></is>") + "</row>" +
                "<row r=\"3\">" + C("A3", "str", "<f>CONCATENATE(\"ab\",\"cd\")</f><v>abcd</v>") + C("B3", "s", "<v>1</v>") +
                C("C3", "s", "<v>3</v>") + "</row>") +
                "</sheetData><drawing r:id=\"rId3\"/><hyperlinks><hyperlink ref=\"B3\" r:id=\"rId1\"/>" +
                "<hyperlink ref=\"C3\" location=\"'Second'!A1\"/></hyperlinks></worksheet>");
            var sheet2 = pkg.Part("/xl/worksheets/sheet2.xml", "<worksheet " + NS + "><sheetData><row r=\"1\">" + C("A1", "s", "<v>4</v>") +
                "</row><row r=\"3\">" + C("B3", null, "<v>7</v>") + "</row></sheetData></worksheet>");
            // Shared strings by index: 0 is "Name <x>", 1 is two runs that join to "link" (the
            // bold run adds no tag), 2 is an si with no text, 3 is "to second" and 4 is "On
            // second". C3 points at 3, so the empty si must still be counted for the expected text
            // to appear.
            var strings = pkg.Part("/xl/sharedStrings.xml", "<sst " + NS + "><si><t>Name &lt;x&gt;</t></si>" +
                "<si><r><t>li</t></r><r><rPr><b/></rPr><t>nk</t></r></si><si/><si><t>to second</t></si><si><t>On second</t></si></sst>");
            var drawing = pkg.Part("/xl/drawings/drawing1.xml", "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" " +
                "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"" + TestPackage.R + "\"><xdr:twoCellAnchor>" +
                "<xdr:pic><xdr:blipFill><a:blip r:embed=\"rId1\"/></xdr:blipFill></xdr:pic></xdr:twoCellAnchor></xdr:wsDr>");
            pkg.Part("/xl/media/image1.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            TestPackage.Rel(book, "rId1", "worksheet", "worksheets/sheet1.xml");
            TestPackage.Rel(book, "rId2", "worksheet", "worksheets/sheet2.xml");
            TestPackage.Rel(book, "rId3", "sharedStrings", "sharedStrings.xml");
            // Relationship ids belong to their part, so this rId1 doesn't clash with the
            // workbook's rId1. Sheet2 has an rId1 hyperlink of its own, but no hyperlink element
            // in sheet2 uses it, and sheet2's B3 is expected as a plain 7.
            TestPackage.Rel(sheet1, "rId1", "hyperlink", "http://example.com/", true);
            TestPackage.Rel(sheet1, "rId3", "drawing", "../drawings/drawing1.xml");
            TestPackage.Rel(sheet2, "rId1", "hyperlink", "http://wrong.example/", true);
            TestPackage.Rel(drawing, "rId1", "image", "../media/image1.png");
            pkg.Save();
            return pkg;
        }

        static string[] Convert(string firstRows = null)
        {
            using (TestPackage pkg = CreateWorkbook(firstRows))
            {
                string[] result = pkg.Convert(new OoxXlsxDocument());
                // Only the HTML is flattened. The thumbnail keeps its tabs and line ends, and the
                // index only has its path replaced.
                return new string[] { Regex.Replace(result[0], "\\s*\n\\s*", ""), result[1], result[2].Replace(pkg.Path, "FILE") };
            }
        }

        [Fact]
        public void ConvertsWorkbookToHtmlThumbnailAndIndex()
        {
            string[] result = Convert();
            string html = result[0];
            // The skipped B1 becomes a &nbsp; cell and the skipped row 2 becomes a row with one
            // &nbsp; cell. Boolean 1 shows as TRUE. B3 takes its external target from sheet1's
            // relationships, and C3's location 'Second'!A1 turns into the sheet anchor #sht_2.
            Assert.Contains("<h1><a name=\"sht_1\"><strong>First</strong></a></h1><table border=\"1\">" +
                "<tr><td>Name &lt;x&gt;</td><td>&nbsp;</td><td>42.5</td><td>TRUE</td><td>inline &amp; text</td></tr>" +
                "<tr><td>&nbsp;</td></tr>" +
                "<tr><td>abcd</td><td><a href=\"http://example.com/\">link</a></td><td><a href=\"#sht_2\">to second</a></td></tr></table>", html);
            // The picture comes after the first sheet's table and before the heading of the second
            // sheet.
            Assert.Matches("</table><img src=\"[^\"]+image1.png\" /><br /><h1><a name=\"sht_2\">", html);
            // Sheet2 fills the gap at row 2 the same way, puts &nbsp; in the empty A3, and writes
            // B3 without a link.
            Assert.Contains("<tr><td>On second</td></tr><tr><td>&nbsp;</td></tr><tr><td>&nbsp;</td><td>7</td></tr>", html);
            // In the thumbnail, entities are unescaped, and the skipped B1 adds nothing between
            // "Name <x>" and 42.5, even though the HTML gives it a cell.
            Assert.Contains("Name <x>\t42.5\tTRUE\tinline & text\t", result[1]);
            Assert.Contains("Second", result[1]);
            Assert.Contains("<title>Second</title>", result[2]);
            Assert.Contains("<link>FILE#sht_2</link>", result[2]);
        }

        [Fact]
        public void CellsPastColumnZStandInTheirOwnColumns()
        {
            string html = Convert("<row r=\"1\">" + C("A1", null, "<v>1</v>") + C("AA1", null, "<v>27</v>") + C("AB1", null, "<v>28</v>") + "</row>")[0];
            // AA is column 27, so B through Z, 25 columns, are filled with &nbsp; before it, and
            // AB follows straight after.
            Assert.Contains("<tr><td>1</td>" + string.Concat(System.Linq.Enumerable.Repeat("<td>&nbsp;</td>", 25)) + "<td>27</td><td>28</td></tr>", html);
        }

        [Fact]
        public void ThumbnailStopsAtTheRowThatPassesTheLimit()
        {
            string rows = string.Concat(Enumerable.Range(1, 100).Select(r => "<row r=\"" + r + "\">" + C("A" + r, null, "<v>" + new string('7', 50) + "</v>") + "</row>"));
            string thumbnail = Convert(rows)[1];
            // The thumbnail limit is reached inside the first sheet, so the second sheet's name
            // never gets in.
            Assert.DoesNotContain("Second", thumbnail);
            // Each row counts 51 characters (the value and a tab): row 21 is the first past 1024.
            Assert.Equal(21, Regex.Matches(thumbnail, "7{50}").Count);
        }

        [Fact]
        public void SharedStringIndexPastTheTableGivesAnEmptyCell()
        {
            // Index 99 is past the five entries, so A1 becomes an empty cell with no &nbsp;, and
            // conversion still goes on to B1.
            string html = Convert("<row r=\"1\">" + C("A1", "s", "<v>99</v>") + C("B1", null, "<v>5</v>") + "</row>")[0];
            Assert.Contains("<tr><td></td><td>5</td></tr>", html);
        }
    }
}
