/*
 * Drives OfficeTrigerForm through its public boxes: set the file path and URL base, call Convert,
 * then read the HTML, thumbnail, index XML and status boxes. One form converts a presentation, a
 * Word document and a workbook in turn, and closing it deletes the picture extracted by the first
 * conversion. The second test checks the status messages for an unsupported extension, a file that
 * isn't a package, and a package with no usable presentation, and checks that the bad file is left
 * as it was.
 */
using System.IO;
using Xunit;

namespace MSOffice.Tests
{
    public class OfficeTrigerFormTests
    {
        [Fact]
        public void ConvertShowsHtmlThumbnailAndIndexOfThePickedFile()
        {
            using (TestPackage pkg = PowerPointTests.CreatePresentation())
            using (OfficeTrigerForm form = new OfficeTrigerForm())
            {
                form.Show();
                form.FilePathBox.Text = pkg.Path;
                form.UrlBaseBox.Text = Path.GetTempPath();
                form.Convert();
                Assert.Contains("<a name=\"sld_2\">", form.HtmlBox.Text);
                Assert.Contains("Second slide", form.ThumbnailBox.Text);
                Assert.Contains("#sld_1</link>", form.IndexXmlBox.Text);
                Assert.Contains(pkg.Path, form.StatusLabel.Text);
                // Picture path from the first conversion, kept so it can be checked after the form
                // closes.
                string picture = System.Text.RegularExpressions.Regex.Match(form.HtmlBox.Text, "<img src=\"([^\"]+)\"").Groups[1].Value;
                using (TestPackage word = WordTests.CreateDocument(WordTests.P(WordTests.R("Word text"))))
                {
                    form.FilePathBox.Text = word.Path;
                    form.Convert();
                    Assert.Contains("Word text", form.ThumbnailBox.Text);
                }
                using (TestPackage excel = ExcelTests.CreateWorkbook())
                {
                    form.FilePathBox.Text = excel.Path;
                    form.Convert();
                    Assert.Contains("#sht_2</link>", form.IndexXmlBox.Text);
                }
                form.Close();
                // Two more conversions ran after this picture was extracted, and closing the form
                // still removes it.
                Assert.False(File.Exists(picture));
            }
        }

        [Fact]
        public void UnsupportedOrUnreadableFileGivesAStatusMessage()
        {
            // The appended extension decides how the form treats each path.
            string text = Path.GetTempFileName() + ".txt";
            string broken = Path.GetTempFileName() + ".pptx";
            File.WriteAllText(text, "plain");
            File.WriteAllText(broken, "not a package");
            using (OfficeTrigerForm form = new OfficeTrigerForm())
            {
                form.FilePathBox.Text = text;
                form.Convert();
                Assert.StartsWith("Unsupported file", form.StatusLabel.Text);
                form.FilePathBox.Text = broken;
                form.Convert();
                Assert.StartsWith("Cannot open", form.StatusLabel.Text);
                // A failed open leaves the file's content unchanged.
                Assert.Equal("not a package", File.ReadAllText(broken));
                using (TestPackage empty = new TestPackage("pptx"))
                {
                    empty.Part("/ppt/presentation.xml", "<x/>");
                    // Save closes the package and returns its path. The presentation part is just
                    // <x/>, with no slide list.
                    form.FilePathBox.Text = empty.Save();
                    form.Convert();
                    Assert.StartsWith("Cannot open", form.StatusLabel.Text);
                }
                // None of the failed conversions filled the HTML box.
                Assert.Equal("", form.HtmlBox.Text);
            }
            File.Delete(text);
            File.Delete(broken);
        }
    }
}
