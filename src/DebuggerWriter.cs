using System.IO;

namespace MSOffice
{
    /// <summary>
    /// Lines are buffered in memory. The file is written only when the finalizer runs, so output
    /// appears only after garbage collection; a file that can't be written is skipped.
    /// </summary>
    class DebuggerWriter
    {
        private string debOutFile = @"C:\Users\devuser\Desktop\deb.txt";
        private StringWriter sw = new StringWriter();
        public DebuggerWriter()
        {
        }
        ~DebuggerWriter()
        {
            Finally();
        }
        private void Finally()
        {
            try
            {
                using (FileStream fs = new FileStream(debOutFile, System.IO.FileMode.Create))
                {
                    using (StreamWriter sr = new StreamWriter(fs))
                    {
                        sr.Write(sw.ToString());
                    }
                }
            }
            catch
            {
            }
        }
        public void Write(string writeString)
        {
            sw.WriteLine(writeString);
        }
    }
}
