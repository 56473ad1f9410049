using System;
using System.IO;
using System.IO.Packaging;
using System.Text;

namespace MSOffice.Tests
{
    /// <summary>
    /// Writes small Office Open XML packages for the tests with System.IO.Packaging.
    /// </summary>
    class TestPackage : IDisposable
    {
        public const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public readonly string Path;
        private readonly Package package;

        public TestPackage(string ext)
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "msoffice_test_" + Guid.NewGuid().ToString("N") + "." + ext);
            package = Package.Open(Path, FileMode.Create);
        }

        public PackagePart Part(string uri, string content)
        {
            return Part(uri, Encoding.UTF8.GetBytes(content));
        }

        public PackagePart Part(string uri, byte[] content)
        {
            PackagePart part = package.CreatePart(new Uri(uri, UriKind.Relative), "application/xml");
            using (Stream s = part.GetStream())
            {
                s.Write(content, 0, content.Length);
            }
            return part;
        }

        /// <summary>The officeDocument part, with the package relationship to it.</summary>
        public PackagePart Main(string uri, string content)
        {
            PackagePart part = Part(uri, content);
            package.CreateRelationship(part.Uri, TargetMode.Internal, R + "/officeDocument");
            return part;
        }

        public static void Rel(PackagePart from, string id, string type, string target, bool external = false)
        {
            from.CreateRelationship(new Uri(target, external ? UriKind.Absolute : UriKind.Relative),
                external ? TargetMode.External : TargetMode.Internal, R + "/" + type, id);
        }

        public string Save()
        {
            package.Close();
            return Path;
        }

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}
