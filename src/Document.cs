/*
 * Holds a title and link pair that default to empty strings. It also holds a writer that keeps
 * lines in memory and writes them all to one file from its finalizer.
 */
using System.IO;
using System.IO.Compression;
using MSOffice.Excel2007;
using MSOffice.Word2007;

namespace MSOffice
{
    public class MSOfficeXmlItem
    {
        private string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string link = string.Empty;
        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public MSOfficeXmlItem()
        {
        }
        /// <summary>
        /// Values go through the setters, so a null argument is stored as null rather than the
        /// empty default.
        /// </summary>
        public MSOfficeXmlItem(string title, string link)
        {
            Title = title;
            Link = link;
        }
    }

    class DebuggerWriter
    {
        /// <summary>
        /// The buffered text reaches this file only when the finalizer runs; a file that can't be
        /// written is skipped.
        /// </summary>
        private string debOutFile = @"C:\Users\sample_user\Desktop\deb.txt";
        private StringWriter sw = new StringWriter();

        ~DebuggerWriter()
        {
            Finally();
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so each write replaces earlier output. Any
        /// exception is caught and ignored, which loses the buffered text without notice.
        /// </summary>
        private void Finally()
        {
            try
            {
                using (FileStream fs = new FileStream(debOutFile, FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.Write(sw.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call ends the text with a newline, so the output has one entry per line.
        /// </summary>
        public void Write(string writeString)
        {
            sw.WriteLine(writeString);
        }
    }
}
