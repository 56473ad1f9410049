/*
 * Carries the character formatting and font read from a Word run, and turns a run's text into an
 * HTML fragment. PackageCharFormat holds four flags that DecolateText reads to wrap the
 * HTML-encoded text in b, i, u and s tags. PackageFont holds a size and three font-name strings.
 * All three classes are marked COM-visible with fixed GUIDs, so COM clients can create and read
 * them.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;

namespace MSOffice
{
    [Guid("3387E963-7AED-491D-9F76-B454D76C15BA")]
    [ComVisible(true)]
    public class PackageCharFormat
    {
        public PackageCharFormat()
        {
            // All four flags start off, so a fresh format passed to DecolateText leaves the
            // encoded text without any tags.
            this.Bold = false;
            this.Italic = false;
            this.UnderLine = false;
            this.Strikeout = false;
        }

        private bool bold;
        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }
        private bool italic;
        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }
        private bool underLine;
        public bool UnderLine
        {
            get { return underLine; }
            set { underLine = value; }
        }
        private bool strikeout;
        public bool Strikeout
        {
            get { return strikeout; }
            set { strikeout = value; }
        }
    }

    [Guid("0E3B7C3A-D0E4-48CF-91E4-D68C2C297EF3")]
    [ComVisible(true)]
    public class PackageFont
    {
        private double size;
        public double Size
        {
            get { return size; }
            set { size = value; }
        }
        private string ascii;
        public string Ascii
        {
            get { return ascii; }
            set { ascii = value; }
        }
        private string hint;
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }
        private string ansi;
        public string Ansi
        {
            get { return ansi; }
            set { ansi = value; }
        }
    }

    [Guid("580B666B-96B2-4D16-9921-8D57776F9AB7")]
    [ComVisible(true)]
    public class DecolateText
    {
        private string decoText;
        public string DecoText
        {
            get { return decoText; }
            set { decoText = value; }
        }

        /// <summary>
        /// DecoText is set once, here; with a null format the result is only the encoded text, so
        /// "a&lt;b" gives "a&amp;lt;b".
        /// </summary>
        public DecolateText(string Text, PackageCharFormat CharFormat)
        {
            // Encoding comes before any tag is added, so markup characters in the input stay text
            // while the tags added below stay literal markup.
            this.DecoText = WebUtility.HtmlEncode(Text);
            if (CharFormat == null)
            {
                return;
            }
            if (CharFormat.Bold)
            {
                // Each tag wraps the previous result, so bold ends innermost and strikeout
                // outermost. Bold and italic "a<b" gives "<i><b>a&lt;b</b></i>".
                this.DecoText = string.Format("<b>{0}</b>", DecoText);
            }
            if (CharFormat.Italic)
            {
                this.DecoText = string.Format("<i>{0}</i>", DecoText);
            }
            if (CharFormat.UnderLine)
            {
                this.DecoText = string.Format("<u>{0}</u>", DecoText);
            }
            if (CharFormat.Strikeout)
            {
                this.DecoText = string.Format("<s>{0}</s>", DecoText);
            }
            return;
        }
    }
}
