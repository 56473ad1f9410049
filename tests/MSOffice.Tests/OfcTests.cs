/*
 * Checks the route of an old binary Word file through the external ofc converter. The main test
 * turns a generated .docx into a .doc with soffice, then has OoxDocxDocument open it with the ofc
 * folder set, and checks the text, the ofc_Logs work folder and its removal by Cleanup. The other
 * tests cover refusals: no converter in the folder, or an extension that needs no conversion. They
 * also check that a converted file is found by its name.
 */
using System;
using System.Diagnostics;
using System.IO;
using MSOffice.Word2007;
using Xunit;

namespace MSOffice.Tests
{
    public class OfcTests
    {
        // The folder of the ofc.exe stand-in (stubs/ofc), built beside the tests.
        static readonly string OfcDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "..", "..", "stubs", "ofc", "bin", "Debug", "net48"));

        [Fact]
        public void OldWordFileConvertsThroughOfc()
        {
            string work = Path.Combine(Path.GetTempPath(), "msoffice_ofc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            using (TestPackage docx = WordTests.CreateDocument(WordTests.P(WordTests.R("Old &lt;format&gt;", "<w:b/>"))))
            {
                // soffice must be on the path. The test waits for it to exit and then checks that
                // the .doc was written, before any conversion starts.
                using (Process soffice = Process.Start(new ProcessStartInfo("soffice",
                    "--headless --convert-to doc --outdir \"" + work + "\" \"" + docx.Path + "\"") { UseShellExecute = false }))
                {
                    soffice.WaitForExit();
                }
                string doc = Path.Combine(work, Path.GetFileNameWithoutExtension(docx.Path) + ".doc");
                Assert.True(File.Exists(doc));

                OoxDocxDocument converter = new OoxDocxDocument();
                converter.SetOfcFolderPath(OfcDir);
                Assert.True(converter.Open(doc));
                string html = null;
                ulong length = 0;
                converter.ToMemoryHtml(ref html, ref length);
                converter.Close();
                Assert.Contains("<b>Old &lt;format&gt;</b>", html);
                // The header part from CreateDocument has to survive the round trip through both
                // converters.
                Assert.Contains("Header text", html);
                // The log folder still exists after Close and is removed only by Cleanup.
                Assert.True(Directory.Exists(Path.Combine(Path.GetTempPath(), "ofc_Logs")));
                converter.Cleanup();
                Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "ofc_inFiles")));
                Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "ofc_Logs")));
            }
            Directory.Delete(work, true);
        }

        [Fact]
        public void OfcManagerRefusesWithoutOfcOrForAnotherExtension()
        {
            string doc = Path.Combine(Path.GetTempPath(), "msoffice_refused.doc");
            File.WriteAllText(doc, "old");
            // The temp folder holds no converter, so FileConvert returns false, and so does Open
            // through the Word document class.
            Assert.False(new OfcManager(Path.GetTempPath()).FileConvert(doc));
            OoxDocxDocument converter = new OoxDocxDocument();
            converter.SetOfcFolderPath(Path.GetTempPath());
            Assert.False(converter.Open(doc));
            File.Delete(doc);

            using (TestPackage docx = WordTests.CreateDocument(""))
            {
                // Even with a working converter folder, a .docx is refused because its extension
                // isn't one that needs conversion.
                Assert.False(new OfcManager(OfcDir).FileConvert(docx.Path));
            }
            // None of the refused calls leaves a work folder behind.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "ofc_inFiles")));
        }

        [Fact]
        public void ConvertedFileIsFoundByItsNameNotByItsFolders()
        {
            string converted = Path.Combine(Path.GetTempPath(), "ofc_inFiles", "Converted");
            Directory.CreateDirectory(converted);
            File.WriteAllText(Path.Combine(converted, "report.xlsx"), "");
            OfcManager ofc = new OfcManager(OfcDir);
            // A folder named Converted doesn't count as a match. Lookup goes by file name with the
            // new extension, so report.xls finds report.xlsx, and no match gives an empty string.
            Assert.Equal("", ofc.GetConvertedFilePath("Converted.doc"));
            Assert.EndsWith("report.xlsx", ofc.GetConvertedFilePath("report.xls"));
            // Removes the work folder this test created by hand.
            ofc.DeleteWorkSpace();
        }
    }
}
