// Stand-in for ofc.exe, the outside converter of old binary Office files that OfcManager starts.
// The real converter can't be had here; this one does the same job with LibreOffice (soffice):
// it reads ofc.ini from its working folder (code page 932), converts each file of the folder
// named by fldr into DestinationPathTemplate (.doc to .docx; .xls, .xlt, .xla to .xlsx; .ppt,
// .pot, .pps to .pptx) and writes one line per file into a log in LogDestinationPath.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace OfcStandIn
{
    static class Program
    {
        static int Main()
        {
            Dictionary<string, string> ini = ReadIni(Path.Combine(Environment.CurrentDirectory, "ofc.ini"));
            string logDir = ini["Run/LogDestinationPath"];
            string sourceDir = ini["FoldersToConvert/fldr"];
            string destDir = ini["ConversionInfo/DestinationPathTemplate"];
            Directory.CreateDirectory(logDir);
            Directory.CreateDirectory(destDir);
            int failed = 0;
            using (StreamWriter log = new StreamWriter(Path.Combine(logDir, "ofc.log"), true))
            {
                foreach (string file in Directory.GetFiles(sourceDir))
                {
                    string format = TargetFormat(Path.GetExtension(file).ToLowerInvariant());
                    if (format == null)
                    {
                        continue;
                    }
                    bool converted = Convert(file, format, destDir);
                    log.WriteLine("{0:s}\t{1}\t{2}", DateTime.Now, file, converted ? "converted to " + format : "failed");
                    failed += converted ? 0 : 1;
                }
            }
            return failed == 0 ? 0 : 1;
        }

        static Dictionary<string, string> ReadIni(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string section = String.Empty;
            foreach (string raw in File.ReadAllLines(path, Encoding.GetEncoding(932)))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (eq > 0)
                {
                    values[section + "/" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return values;
        }

        static string TargetFormat(string ext)
        {
            switch (ext)
            {
                case ".doc":
                    return "docx";
                case ".xls":
                case ".xlt":
                case ".xla":
                    return "xlsx";
                case ".ppt":
                case ".pot":
                case ".pps":
                    return "pptx";
                default:
                    return null;
            }
        }

        static bool Convert(string file, string format, string destDir)
        {
            // A profile of its own, so that a LibreOffice already open doesn't take the job.
            string profile = new Uri(Path.Combine(Path.GetTempPath(), "ofc_soffice_profile")).AbsoluteUri;
            ProcessStartInfo start = new ProcessStartInfo("soffice", String.Format(
                "-env:UserInstallation={0} --headless --convert-to {1} --outdir \"{2}\" \"{3}\"", profile, format, destDir, file));
            start.UseShellExecute = false;
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
            }
            return File.Exists(Path.Combine(destDir, Path.GetFileNameWithoutExtension(file) + "." + format));
        }
    }
}
