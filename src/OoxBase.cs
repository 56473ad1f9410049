using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Runtime.InteropServices;
using System.Text;
using MSOffice.Html;

namespace MSOffice
{
    /// <summary>
    /// 各変換クラス（OXF.Ppt, OXF.Doc, OXF.Xls）の基底クラスです。
    /// The events carry the names of IEventSource, which the converters name in
    /// ComSourceInterfaces.
    /// </summary>
    public abstract class OoxBase
    {
        public event ParseStartDelegate StartEvent;
        public event NotifyProgressDelegate NotifyProgress;

        // ToMemoryThumbnail の文字数の上限
        protected const int Thumbnail = 1024;

        protected Package _package;
        protected string FilePath = String.Empty;
        protected string UrlBase = String.Empty;
        protected string OfcDir = String.Empty;
        protected OfcManager ofcMgr;
        protected FileManager fileMgr;
        protected List<MSOfficeXmlItem> XmlItems = new List<MSOfficeXmlItem>();
        protected XmlGenerater xmlGenerater = new XmlGenerater();

        public abstract void ToMemoryHtml(ref string Storage, ref ulong Length);

        public abstract void ToMemoryThumbnail(ref string Storage, ref ulong Length);

        /// <summary>
        /// ToHtml and ToThumbnail write in the shift-jis that the HTML header declares.
        /// </summary>
        [DispId(1)]
        public void ToHtml(string path)
        {
            string Storage = String.Empty;
            ulong Length = 0;
            ToMemoryHtml(ref Storage, ref Length);
            File.WriteAllText(path, Storage, Encoding.GetEncoding("shift_jis"));
        }

        [DispId(3)]
        public void Close()
        {
            //パッケージを閉じる
            if (_package != null)
            {
                _package.Close();
                _package = null;
            }
        }

        [DispId(4)]
        public void ToThumbnail(string path)
        {
            string Storage = String.Empty;
            ulong Length = 0;
            ToMemoryThumbnail(ref Storage, ref Length);
            File.WriteAllText(path, Storage, Encoding.GetEncoding("shift_jis"));
        }

        [DispId(7)]
        public void ToMemoryIndexXml(ref string Storage, string UrlBase)
        {
            // This relies on XmlItems filled during ToMemoryHtml.
            xmlGenerater.UrlBase = UrlBase;
            xmlGenerater.ToMemoryXml(ref Storage, FilePath, XmlItems);
        }

        [DispId(8)]
        public void SetUrlBase(string urlBase)
        {
            UrlBase = urlBase;
        }

        [DispId(9)]
        public void Cleanup()
        {
            // Creating the manager here lets Cleanup work even when Open was never called.
            if (ofcMgr == null)
            {
                //ファイル管理
                ofcMgr = new OfcManager(OfcDir);
            }
            //ワークスペースを削除
            ofcMgr.DeleteWorkSpace();
            if (fileMgr != null)
            {
                fileMgr.DeleteWorkSpace();
            }
        }

        [DispId(11)]
        public void SetOfcFolderPath(string OfcDirPath)
        {
            OfcDir = OfcDirPath;
        }

        protected void Parse_Start()
        {
            if (StartEvent != null)
            {
                StartEvent();
            }
        }

        protected void Parse_Progress(int current, int max)
        {
            if (NotifyProgress != null)
            {
                NotifyProgress(current, max);
            }
        }

        protected bool FindExtension(string Ext, string[] SupportExt)
        {
            return Array.IndexOf(SupportExt, Ext) >= 0;
        }

        /// <summary>
        /// Opens the package at FilePath read-only and loads it with load. A package left open by an
        /// earlier Open is closed first, and one that fails to open or load is closed again.
        /// </summary>
        protected bool OpenPackage(Func<bool> load)
        {
            Close();
            try
            {
                _package = Package.Open(FilePath, FileMode.Open, FileAccess.Read);
                return load();
            }
            catch
            {
                Close();
                return false;
            }
        }

        /// <summary>
        /// Sets FilePath: an old binary file is read from the copy that ofc.exe converted.
        /// </summary>
        protected bool OpenPath(string path)
        {
            //ファイル管理
            if (ofcMgr == null)
            {
                ofcMgr = new OfcManager(OfcDir);
            }

            //OOXML ファイルの場合は OfcDir に変換先ファイルがないか検索
            if (ofcMgr.IsSupportFile(path))
            {
                // A converted copy already present in OfcDir is reused. Otherwise conversion is
                // attempted, and failure returns false without opening anything.
                if (ofcMgr.GetConvertedFilePath(path) != String.Empty)
                {
                    FilePath = ofcMgr.GetConvertedFilePath(path);
                }
                else if (ofcMgr.FileConvert(path))
                {
                    FilePath = ofcMgr.GetConvertedFilePath(path);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                FilePath = path;
            }
            return true;
        }

        protected static bool IsScriptTarget(string target)
        {
            StringBuilder sb = new StringBuilder();
            // Characters at or below a space, such as whitespace and control characters, are
            // dropped before the comparison. This way "java script:x" and " JavaScript:x" are both
            // caught.
            foreach (char c in target)
            {
                if (c > ' ')
                {
                    sb.Append(c);
                }
            }
            string compact = sb.ToString();
            return compact.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                || compact.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase);
        }

        protected delegate void BodyWriter(ref CustumHtmlTextWriter htmlWriter);

        /// <summary>
        /// The frame of ToMemoryHtml and ToMemoryThumbnail: the HTML gets the file name as its
        /// title and the shift-jis header; the thumbnail is plain text, counted for the limit.
        /// </summary>
        protected void WriteMemory(ref string Storage, ref ulong Length, bool thumbnail, BodyWriter writeBody)
        {
            using (StringWriter stringWriter = new StringWriter())
            using (CustumHtmlTextWriter htmlWriter = new CustumHtmlTextWriter(stringWriter))
            {
                CustumHtmlTextWriter writer = htmlWriter;
                if (thumbnail)
                {
                    writer.Counted = true;
                    writer.Thumbnail = true;
                    writeBody(ref writer);
                }
                else
                {
                    Parse_Start();
                    if (fileMgr == null)
                    {
                        fileMgr = new FileManager(UrlBase);
                    }
                    writer.Title = Path.GetFileName(FilePath);
                    writer.Charset = "shift-jis";
                    writer.WriteBeforeBody();
                    writeBody(ref writer);
                    writer.WriteAfterBody();
                }
                writer.Flush();
                Storage = stringWriter.ToString();
                Length = (ulong)Storage.Length;
            }
        }

        // 文字列は一度だけエスケープする (DecolateText); the thumbnail takes it as it is.
        protected static void WriteString(string Text, PackageCharFormat CharFormat, ref CustumHtmlTextWriter htmlWriter)
        {
            if (Text == null)
            {
                return;
            }
            htmlWriter.Write(htmlWriter.Thumbnail ? Text : new DecolateText(Text, CharFormat).DecoText);
        }

        /// <summary>
        /// The part behind a relationship id of source, or null for none or an outside target.
        /// </summary>
        internal static PackagePart GetRelatedPart(Package pack, PackagePart source, string relId)
        {
            if (source == null || String.IsNullOrEmpty(relId) || !source.RelationshipExists(relId))
            {
                return null;
            }
            PackageRelationship pkgRel = source.GetRelationship(relId);
            if (pkgRel.TargetMode == TargetMode.External)
            {
                return null;
            }
            return pack.GetPart(PackUriHelper.ResolvePartUri(pkgRel.SourceUri, pkgRel.TargetUri));
        }

        /// <summary>
        /// Copies a picture part into the work folder and returns its path there. An empty name
        /// falls back to the name of the part. FileMode.Create overwrites, so two pictures with
        /// the same file name in one work space share a single file.
        /// </summary>
        protected string CopyToWorkSpace(PackagePart Part, string fileName)
        {
            string picFileName = Path.GetFileName(fileName);
            if (String.IsNullOrEmpty(picFileName))
            {
                picFileName = Path.GetFileName(Part.Uri.ToString());
            }
            string savePath = Path.Combine(fileMgr.GetWorkSpaceDir(FilePath), picFileName);
            using (Stream source = Part.GetStream(FileMode.Open, FileAccess.Read))
            using (FileStream targetStream = new FileStream(savePath, FileMode.Create, FileAccess.Write))
            {
                StreamController.CopyStream(source, targetStream);
            }
            return savePath;
        }
    }
}
