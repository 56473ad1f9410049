/*
 * Drives an external converter executable kept in a given folder. The constructor fixes the paths
 * of the executable and its ini file. SetWorkDirectory can move the work, log and output folders,
 * but only takes effect if called before CreateOfcIni or FileConvert. FileConvert writes the ini
 * pointing at the work folder, copies one legacy Office file in, runs the executable hidden and
 * returns false at the first failed step. Afterwards GetConvertedFilePath searches the output
 * folder, and DeleteWorkSpace removes the work and log folders.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;

namespace MSOffice
{
    [ComVisibleAttribute(true), GuidAttribute("887C0DF5-4FC1-47A0-BE1E-02CFC86718CA")]
    public class OfcManager
    {
        // 変換アプリ本体のディレクトリパス
        private string ofcDirPath = String.Empty;

        // 変換アプリの名称
        private string ofcAppName = "ofc.exe";

        // 変換アプリの設定ファイルの名称
        private string ofcIniName = "ofc.ini";

        // 変換アプリの変換対象ファイルを格納するパス
        private string ofcFilesName = "ofc_inFiles";

        // 変換ログを格納するパス 
        private string ofcLogsName = "ofc_Logs"; 

        // 変換後ファイルを格納するパス
        private string ofcConvName = "Converted";

        // 変換アプリへのフルパス
        private string ofcAppPath = String.Empty;

        // 変換アプリの設定ファイルへのフルパス
        private string ofcIniPath = String.Empty;

        // 変換対象ファイルを格納する場所へのフルパス
        private string ofcFilesPath = String.Empty;

        // 変換ログを格納する場所へのフルパス
        private string ofcLogsPath = String.Empty;

        // 変換後ファイルを格納する場所へのフルパス
        private string ofcDestPathTemplate = String.Empty;

        // 変換元ファイルのパステンプレート
        private string ofcSourcePathTemplate = String.Empty;

        /// <summary>
        /// FileConvert sets this to the source path, but only after the converter finishes in time.
        /// </summary>
        private string targetFilePath = String.Empty;

        // 作業ディレクトリへのフルパス 
        private string workerDir = String.Empty;

        /// コンストラクター
        public OfcManager(string ofcDir)
        {
            // The work paths start under the temp folder; SetWorkDirectory moves them. Converted
            // lies inside ofc_inFiles.
            workerDir = Path.GetTempPath();
            ofcDirPath = ofcDir;

            ofcAppPath = Path.Combine(ofcDirPath, ofcAppName);
            ofcIniPath = Path.Combine(ofcDirPath, ofcIniName);
            ofcFilesPath = Path.Combine(workerDir, ofcFilesName);
            ofcLogsPath = Path.Combine(workerDir, ofcLogsName);
            ofcDestPathTemplate = Path.Combine(ofcFilesPath, ofcConvName);
        }

        public bool ExistOfc()
        {
            return File.Exists(ofcAppPath);
        }

        /// <summary>
        /// Deletion is recursive, so Converted, which lies inside the work folder, is removed too,
        /// together with any results not yet collected.
        /// </summary>
        public void DeleteWorkSpace()
        {
            Cleanup(ofcFilesPath);
            Cleanup(ofcLogsPath);
        }

        private void Cleanup(string DeletePath)
        {
            if (Directory.Exists(DeletePath))
            {
                Directory.Delete(DeletePath, true);
            }
        }

        /// <summary>
        /// Ignored unless newDir already exists. The work, log and output folders move under it.
        /// </summary>
        public void SetWorkDirectory(string newDir)
        {
            if (Directory.Exists(newDir))
            {
                workerDir = newDir;
                ofcFilesPath = Path.Combine(workerDir, ofcFilesName);
                ofcLogsPath = Path.Combine(workerDir, ofcLogsName);
                ofcDestPathTemplate = Path.Combine(ofcFilesPath, ofcConvName);
            }
        }

        /// <summary>
        /// Appends one "*\" per level, so n = 3 gives "*\*\*\".
        /// </summary>
        private string MakeSourcePathTemplate(int n)
        {
            string s = String.Empty;
            for (int i = n; i > 0; i--)
            {
                s = s + "*\\";
            }
            return s;
        }

        public bool CreateOfcIni()
        {
            // The template depth is the number of backslash-separated parts of the output path.
            // For C:\Temp\ofc_inFiles\Converted, Split gives 4 parts, so the source template
            // becomes "*\*\*\*\".
            int n = ofcDestPathTemplate.Split('\\').Length;
            ofcSourcePathTemplate = MakeSourcePathTemplate(n);
            bool succeeded = true;

            try
            {
                // Each call overwrites the ini in code page 932. Any exception, such as a missing
                // folder or denied access, yields false instead of propagating.
                using (StreamWriter sw = new StreamWriter(ofcIniPath, false, Encoding.GetEncoding(932)))
                {
                    //[Run]
                    sw.WriteLine("[Run]");
                    sw.WriteLine("LogDestinationPath={0}", ofcLogsPath);
                    sw.WriteLine("TimeOut=30000");

                    //[FoldersToConvert]
                    sw.WriteLine("[FoldersToConvert]");
                    sw.WriteLine("fldr={0}", ofcFilesPath);

                    //[ConversionInfo]
                    sw.WriteLine("[ConversionInfo]");
                    sw.WriteLine("SourcePathTemplate={0}", ofcSourcePathTemplate);
                    sw.WriteLine("DestinationPathTemplate={0}", ofcDestPathTemplate);
                }
            } catch{
                succeeded = false;
            }
            return succeeded;
        }

        /// <summary>
        /// Overwrites the converter's ini with the two given lines, replacing what CreateOfcIni
        /// wrote; a later FileConvert rewrites it. Unlike CreateOfcIni, write errors are not caught
        /// here.
        /// </summary>
        public void ErrorReport(string firstLine, string secondLine)
        {
            using (StreamWriter sw = new StreamWriter(ofcIniPath, false, Encoding.GetEncoding(932)))
            {
                sw.WriteLine(firstLine);
                sw.WriteLine(secondLine);
            }
        }

        /// <summary>
        /// Returns true when the folder already exists or was created. Directory.CreateDirectory
        /// also creates any missing parent folders.
        /// </summary>
        private bool CreateDirectory(string DirPath)
        {
            if (Directory.Exists(DirPath) == false)
            {
                if (Directory.CreateDirectory(DirPath) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public bool FileConvert(string convFilePath)
        {
            //作業前のチェック
            if (! ExistOfc())
            {
                return false;
            }

            if (! IsSupportFile(convFilePath))
            {
                return false;
            }

            // The ini is regenerated on every conversion, so it always reflects the current work
            // directory.
            if (! CreateOfcIni() || !File.Exists(ofcIniPath))
            {
                return false;
            }

            // The log, work and output folders must all exist before the converter starts.
            if (! CreateDirectory(ofcLogsPath) || 
                ! CreateDirectory(ofcFilesPath) ||
                ! CreateDirectory(ofcDestPathTemplate))
            {
                return false;
            }

            // 作業ディレクトリへコピー
            string inFilePath = Path.Combine(ofcFilesPath, Path.GetFileName(convFilePath));
            // The copy overwrites an earlier file of the same name. Attributes are reset to Normal
            // so that a read-only source's copy can still be deleted later.
            try
            {
                File.Copy(convFilePath, inFilePath, true);
                File.SetAttributes(inFilePath, FileAttributes.Normal);
            }
            catch
            {
                return false;
            }

            // ofc.exe起動 
            try
            {
                // The executable is started through the shell with no arguments. Its working
                // directory is its own folder, which is where the ini file was written.
                using (Process p = Process.Start(new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = ofcAppPath,
                    WorkingDirectory = ofcDirPath,
                    Arguments = "",
                    CreateNoWindow = false,
                    UseShellExecute = true,
                    ErrorDialog = true,
                    Verb = "Open"
                }))
                {
                    // Waits at most 10 seconds. On timeout, Close only releases the handle and the
                    // process keeps running; false is returned and the copied input stays in the
                    // work folder.
                    if (!p.WaitForExit(10000))
                    {
                        p.Close();
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
     
            targetFilePath = convFilePath;


            // 作業ディレクトリのファイル削除
            if (File.Exists(inFilePath))
            {
                // Only the copied input is removed; the converted output stays in Converted for
                // GetConvertedFilePath.
                File.Delete(inFilePath);
            }
            return true;
        }

        /// <summary>
        /// Compares the lowercased extension against the binary 97-2003 formats only, so ".docx"
        /// and other Open XML files give false. A path with no extension yields an empty string and
        /// also false.
        /// </summary>
        public bool IsSupportFile(string FilePath)
        {
            string extension = Path.GetExtension(FilePath).ToLower();

            if (extension.CompareTo(".doc") == 0 || // word 97-2003
                extension.CompareTo(".xls") == 0 || // excel 97-2003
                extension.CompareTo(".xlt") == 0 || // excel template 97-2003
                extension.CompareTo(".xla") == 0 || // excel addin 97-2003
                extension.CompareTo(".ppt") == 0 || // powerpoint 97-2003
                extension.CompareTo(".pot") == 0 || // powerpoint template 97-2003
                extension.CompareTo(".pps") == 0    // powerpoint show 97-2003
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by substring of the name without its extension, so "a" also matches "data.docx",
        /// and the last match in the listing wins. Only the file name is searched, not the folders
        /// above it. Returns empty if the folder is missing or nothing matches.
        /// </summary>
        public string GetConvertedFilePath(string target)
        {
            string ret = String.Empty;
            string name = Path.GetFileNameWithoutExtension(target);

            if (!Directory.Exists(ofcDestPathTemplate))
            {
                return string.Empty;
            }

            // 変換先ディレクトリ以下のファイル列挙
            string[] files = Directory.GetFiles(ofcDestPathTemplate);

            foreach (string file in files)
            {
                // An empty name matches every file, so the last file listed is returned.
                if (Path.GetFileName(file).IndexOf(name) >= 0)
                {
                    ret = file;
                }
            }
            return ret;
        }
    }
}
