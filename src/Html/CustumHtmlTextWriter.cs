/*
 * Builds a minimal HTML page around an HtmlTextWriter. WriteBeforeBody opens html, writes a head
 * holding a charset meta tag and the title, and leaves body open. The caller then writes content
 * and finishes with WriteAfterBody, which closes body and html. Charset and Title take effect only
 * if set before WriteBeforeBody. While Counted is on, Write adds each string's length to
 * WrittenCount, except an exact "<br />".
 */
using System;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.IO;

namespace MSOffice.Html
{
    // 自作のHtmlTextWriterクラスを定義
    [ComVisibleAttribute(true), GuidAttribute("538C1F7D-9CB0-44D3-9A38-DF36CADC187A")]
    public class CustumHtmlTextWriter : HtmlTextWriter
    {
        //------------------------------------------------------//
        // メンバー変数 (Private)                               //
        //------------------------------------------------------//
        private string charset;
        private string title;
        /// <summary>
        /// Only Write increases this total; it can be reset only through the WrittenCount setter.
        /// </summary>
        private int writtenCount;
        private bool counted;
        private bool thumbnail;

        //------------------------------------------------------//
        // メンバー変数 (Public)                                //
        //------------------------------------------------------//
        public string Charset
        {
            get { return charset; }
            set { charset = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public int WrittenCount
        {
            get { return writtenCount; }
            set { writtenCount = value; }
        }
        public bool Counted
        {
            get { return counted; }
            set { counted = value; }
        }
        public bool Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; }
        }
        
        //------------------------------------------------------//
        // Constructor                                          //
        //------------------------------------------------------//
        public CustumHtmlTextWriter(TextWriter writer)
            : base(writer)
        {
            // These defaults are used when the caller sets nothing before WriteBeforeBody.
            Charset = "utf-8";
            Title = "no title";
        }

        // html の head と body 開始タグまでを書き込む。
        public void WriteBeforeBody()
        {
            // head
            RenderBeginTag("html");
            RenderBeginTag("head");
            // meta
            this.AddAttribute("http-equiv", "Content-Type");
            this.AddAttribute("content", "text/html; charset=" + Charset);
            // AddAttribute queues attributes for the next RenderBeginTag, so the calls must come
            // before it. The meta element is closed at once.
            RenderBeginTag("meta");
            RenderEndTag();
            this.WriteLine();
            // title
            RenderBeginTag("title");
            Write(Title);
            RenderEndTag();
            // This closes head, leaving only html on the tag stack, so body opens as its child.
            RenderEndTag(); // /head
            this.WriteLine();
            // body
            RenderBeginTag("body");
        }

        /// <summary>
        /// Pops two tags off the stack, so it must follow WriteBeforeBody, and content tags opened
        /// in between must already be closed.
        /// </summary>
        public void WriteAfterBody()
        {
            RenderEndTag(); // /body
            this.WriteLine();
            RenderEndTag(); // /html
        }
        
        public override void Write(string s)
        {
            // Line breaks are skipped so the count reflects text. If Counted is already true
            // during WriteBeforeBody, the title goes through this override and is counted.
            if (Counted && (s.CompareTo("<br />") != 0)) 
            {
                writtenCount += s.Length;
            }
            base.Write(s);
        }

        public void EscapeString(ref string sEncode)
        {
            if (Thumbnail) return;

            // "&" is replaced first so the entities added below are not escaped again: "<" becomes
            // "&lt;", not "&amp;lt;". Line breaks go last so the inserted <br /> stays markup. A
            // lone "\n" is left as is.
            sEncode = sEncode.Replace("&", "&amp;");
            sEncode = sEncode.Replace("<", "&lt;");
            sEncode = sEncode.Replace(">", "&gt;");
            sEncode = sEncode.Replace("\"", "&quot;");
            sEncode = sEncode.Replace("'", "&rsquo;");
            sEncode = sEncode.Replace("\r\n", "<br />");
        }
    }
}
