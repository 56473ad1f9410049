using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;

namespace MSOffice
{
    /// <summary>
    /// 各変換クラス（OXF.Ppt, OXF.Doc, OXF.Xls）の基底クラスです。
    /// The events carry the names of IEventSource, which the converters name in
    /// ComSourceInterfaces.
    /// </summary>
    public class OoxBase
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
        /// ToHtml and ToThumbnail write in the shift-jis that the HTML header declares.
        /// </summary>
        protected static void WriteStorage(string path, string Storage)
        {
            File.WriteAllText(path, Storage ?? String.Empty, Encoding.GetEncoding("shift_jis"));
        }
    }
}
