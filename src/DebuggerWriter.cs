using System.IO;

namespace MSOffice
{
    /// <summary>
    /// Lines are buffered in memory. The file is written only when the finalizer runs, so output
    /// appears only after garbage collection.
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
            using (FileStream fs = new FileStream(debOutFile, System.IO.FileMode.OpenOrCreate))
            {
                using (StreamWriter sr = new StreamWriter(fs))
                {
                    sr.Write(sw.ToString());
                }
            }
        }
        public void Write(string writeString)
        {
            sw.WriteLine(writeString);
        }
    }
}
