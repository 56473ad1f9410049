using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace MSOffice
{
    [ComVisible(true)]
    [Guid("0CAA688F-111F-4266-95B6-A1E930DBC0AE")]
    public class FileManager
    {
        private string urlBase = string.Empty;
        public string UrlBase
        {
            get { return urlBase; }
            set { urlBase = value; }
        }
        private string workerRootDir = string.Empty;
        private string workerDir = string.Empty;
        private Dictionary<string/*SourceFilePath*/, string/*WorkerDir*/> workSpaceDirs = new Dictionary<string,string>();
        private List<string> workPaths = new List<string>();

        public FileManager(string UrlBase)
        {
            // A null or empty base falls back to the system temp folder.
            this.UrlBase = string.IsNullOrEmpty(UrlBase) ? Path.GetTempPath() : UrlBase;
            StandByDirectory();
        }
        private void StandByDirectory()
        {
            workerRootDir = UrlBase;
        }
        /// <summary>
        /// Creates a "ksofc_" folder with a random number under the root. The returned path ends
        /// with a backslash so that file names can be appended directly.
        /// </summary>
        public string CreateWorkSpace(string SourceFilePath)
        {
            // Seeded from a new Guid: two workspaces made in one clock tick get their own names.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            string WorkSpaceName = "ksofc_" + rnd.Next().ToString();
            workerDir = Path.Combine(workerRootDir, WorkSpaceName);
            Directory.CreateDirectory(workerDir);
            workerDir += @"\";
            workPaths.Add(workerDir);

            // Dictionary.Add throws ArgumentException when the source path is already registered.
            // GetWorkSpaceDir checks for it first.
            workSpaceDirs.Add(SourceFilePath, workerDir);
            return workerDir;
        }
        public string GetWorkSpaceDir(string SourceFilePath)
        {
            string ret;
            if (workSpaceDirs.TryGetValue(SourceFilePath, out ret))
            {
                return ret;
            }
            return CreateWorkSpace(SourceFilePath);
        }
        /// <summary>
        /// Deletes every workspace folder created so far, including its contents, and forgets
        /// them, so a later GetWorkSpaceDir creates a new one. Folders already gone are skipped.
        /// </summary>
        public void DeleteWorkSpace()
        {
            foreach (string iter in workPaths)
            {
                if (Directory.Exists(iter))
                {
                    Directory.Delete(iter, true);
                }
            }
            workPaths.Clear();
            workSpaceDirs.Clear();
        }
    }
}
