/*
 * Writes throwaway Office Open XML packages into uniquely named temp files. Parts are added with
 * Part, the main document with Main, and links between parts with Rel. Save must run before a
 * converter reads the file, because the package is written only when it closes. Convert calls a
 * converter in a fixed order: Open, the three in-memory outputs, Close and Cleanup. Dispose
 * deletes the file.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Text;

// OfcManager works in fixed folders under the temp path, which every converter's Cleanup deletes.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MSOffice.Tests
{
    /// <summary>
    /// Writes small Office Open XML packages for the tests with System.IO.Packaging.
    /// </summary>
    class TestPackage : IDisposable
    {
        /// <summary>
        /// Relationship types are formed by appending a type name to this namespace, for example R
        /// + "/hyperlink".
        /// </summary>
        public const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public readonly string Path;
        private readonly Package package;

        public TestPackage(string ext)
        {
            // The N format gives 32 hex digits without hyphens, so each package gets its own file.
            // The extension decides which converter a caller may use.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "msoffice_test_" + Guid.NewGuid().ToString("N") + "." + ext);
            package = Package.Open(Path, FileMode.Create);
        }

        public PackagePart Part(string uri, string content, string contentType = "application/xml")
        {
            // The XML text is stored as UTF-8 bytes, and the parts here carry no XML declaration.
            return Part(uri, Encoding.UTF8.GetBytes(content), contentType);
        }

        public PackagePart Part(string uri, byte[] content, string contentType = "application/xml")
        {
            PackagePart part = package.CreatePart(new Uri(uri, UriKind.Relative), contentType);
            using (Stream s = part.GetStream())
            {
                // Disposing the stream finishes writing the bytes into the part.
                s.Write(content, 0, content.Length);
            }
            return part;
        }

        /// <summary>The officeDocument part, with the package relationship to it.</summary>
        public PackagePart Main(string uri, string content, string contentType = "application/xml")
        {
            PackagePart part = Part(uri, content, contentType);
            package.CreateRelationship(part.Uri, TargetMode.Internal, R + "/officeDocument");
            return part;
        }

        public static void Rel(PackagePart from, string id, string type, string target, bool external = false)
        {
            // External targets must be absolute URIs. Internal ones are relative to the source
            // part's folder, so "../media/image1.png" from /xl/drawings/drawing1.xml reaches
            // /xl/media/image1.png.
            from.CreateRelationship(new Uri(target, external ? UriKind.Absolute : UriKind.Relative),
                external ? TargetMode.External : TargetMode.Internal, R + "/" + type, id);
        }

        /// <summary>Runs the converter on the saved package: its HTML, thumbnail and index XML.</summary>
        public string[] Convert(IOox doc, string urlBase = "")
        {
            // Fails the test at once if the converter can't open the file, before any output is
            // asked for.
            Xunit.Assert.True(doc.Open(Path));
            string html = null, thumbnail = null, xml = null;
            // Both in-memory calls share this length, and it is never checked.
            ulong length = 0;
            doc.ToMemoryHtml(ref html, ref length);
            doc.ToMemoryThumbnail(ref thumbnail, ref length);
            doc.ToMemoryIndexXml(ref xml, urlBase);
            doc.Close();
            doc.Cleanup();
            return new string[] { html, thumbnail, xml };
        }

        public string Save()
        {
            package.Close();
            // Returning the path lets a caller save and use the file in one expression.
            return Path;
        }

        public void Dispose()
        {
            // Only the file is deleted. The package object is closed by Save.
            File.Delete(Path);
        }
    }
}
