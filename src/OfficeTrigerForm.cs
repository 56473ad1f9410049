/*
 * A test window that converts the chosen file with whichever converter accepts its extension, and
 * shows the HTML, the thumbnail text and the index XML in three read-only boxes. Convert builds
 * fresh converters on every click, keeps only the first one that matches, and wires its start and
 * progress events to the status label. The calls must run in order: the settings, then Open, then
 * ToMemoryHtml, the thumbnail and ToMemoryIndexXml, then Close. The index XML comes from items
 * collected while writing the HTML. Every converter used is kept until the form closes, when
 * Cleanup deletes their work spaces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MSOffice.PowerPoint2007;

namespace MSOffice
{
    /// <summary>
    /// 変換のトリガーウィンドウです。選んだファイルを、その拡張子に対応する変換クラスで変換します。
    /// </summary>
    public class OfficeTrigerForm : Form
    {
        internal TextBox FilePathBox = new TextBox();
        internal TextBox OfcDirBox = new TextBox();
        internal TextBox UrlBaseBox = new TextBox();
        internal TextBox HtmlBox = new TextBox();
        internal TextBox ThumbnailBox = new TextBox();
        internal TextBox IndexXmlBox = new TextBox();
        internal Label StatusLabel = new Label();
        private Button BrowseButton = new Button();
        private Button ConvertButton = new Button();

        // 使った変換クラス（閉じるときに Cleanup します）
        private List<IOox> usedConverters = new List<IOox>();

        public OfficeTrigerForm()
        {
            InitializeComponent();
        }

        // 変換クラスの一覧
        private static OoxBase[] CreateConverters()
        {
            // The order decides which converter wins when more than one accepts an extension:
            // PowerPoint first, then Word, then Excel.
            return new OoxBase[] { new OoxPptxDocument(), new Word2007.OoxDocxDocument(), new Excel2007.OoxXlsxDocument() };
        }

        /// <summary>
        /// Input rows sit at tops 10, 40 and 70, and the three output boxes at lefts 10, 270 and
        /// 530, each 250 wide, so they sit side by side below the inputs.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "MSOffice";
            ClientSize = new Size(800, 600);
            AddRow("File", FilePathBox, 10);
            AddRow("OFC folder", OfcDirBox, 40);
            AddRow("URL base", UrlBaseBox, 70);
            FilePathBox.Width = 520;
            BrowseButton.Text = "Browse...";
            BrowseButton.SetBounds(630, 8, 80, 24);
            BrowseButton.Click += BrowseButton_Click;
            ConvertButton.Text = "Convert";
            ConvertButton.SetBounds(630, 68, 80, 24);
            ConvertButton.Click += delegate { Convert(); };
            AddOutput(HtmlBox, 10);
            AddOutput(ThumbnailBox, 270);
            AddOutput(IndexXmlBox, 530);
            StatusLabel.SetBounds(10, 570, 780, 24);
            Controls.AddRange(new Control[] { BrowseButton, ConvertButton, StatusLabel });
            FormClosed += delegate { Cleanup(); };
        }

        private void AddRow(string caption, TextBox box, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(10, top + 3, 90, 20);
            // Every input box starts at x 100 with width 520, which leaves room for the buttons at
            // x 630.
            box.SetBounds(100, top, 520, 24);
            Controls.Add(label);
            Controls.Add(box);
        }

        private void AddOutput(TextBox box, int left)
        {
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = ScrollBars.Both;
            box.WordWrap = false;
            box.SetBounds(left, 100, 250, 460);
            Controls.Add(box);
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FilePathBox.Text = dialog.FileName;
                }
            }
        }

        internal void Convert()
        {
            // Cleared first so that an unsupported or failed file never leaves the previous file's
            // output on screen.
            HtmlBox.Text = ThumbnailBox.Text = IndexXmlBox.Text = String.Empty;
            string path = FilePathBox.Text;
            // "C:\docs\Book.XLSX" gives "xlsx", matching the lower-case, dot-free lists in the
            // converters' IsSupportFile. A path without an extension gives "" and is reported as
            // unsupported.
            string ext = Path.GetExtension(path).TrimStart('.').ToLower();
            IOox converter = null;
            foreach (OoxBase candidate in CreateConverters())
            {
                if (((IOox)candidate).IsSupportFile(ext))
                {
                    converter = (IOox)candidate;
                    // Only the chosen converter gets handlers, and they run during its
                    // ToMemoryHtml.
                    candidate.StartEvent += delegate { StatusLabel.Text = "Converting " + path; };
                    candidate.NotifyProgress += delegate(int current, int max)
                    {
                        StatusLabel.Text = String.Format("Converting {0} ({1}/{2})", path, current, max);
                    };
                    break;
                }
            }
            if (converter == null)
            {
                StatusLabel.Text = "Unsupported file: " + path;
                return;
            }
            // Recorded before converting, so even a conversion that throws has its work space
            // removed on close.
            usedConverters.Add(converter);
            try
            {
                Convert(converter, path);
            }
            catch (Exception ex)
            {
                StatusLabel.Text = "Error: " + ex.Message;
                // Closes the package that the failed conversion may have left open.
                converter.Close();
            }
        }

        private void Convert(IOox converter, string path)
        {
            // Set before Open, because OpenPath first builds its ofc manager from the folder, and
            // the file manager made while writing HTML takes the URL base.
            converter.SetOfcFolderPath(OfcDirBox.Text);
            converter.SetUrlBase(UrlBaseBox.Text);
            if (!converter.Open(path))
            {
                StatusLabel.Text = "Cannot open: " + path;
                return;
            }
            string html = String.Empty, thumbnail = String.Empty, indexXml = String.Empty;
            // A single length variable serves both calls, because only the strings are shown.
            ulong length = 0;
            converter.ToMemoryHtml(ref html, ref length);
            converter.ToMemoryThumbnail(ref thumbnail, ref length);
            // Must follow ToMemoryHtml, which collects the sheet and bookmark entries this XML
            // lists.
            converter.ToMemoryIndexXml(ref indexXml, UrlBaseBox.Text);
            // Closing releases the package, but copied pictures stay in the work space until
            // Cleanup.
            converter.Close();
            HtmlBox.Text = html;
            ThumbnailBox.Text = thumbnail;
            IndexXmlBox.Text = indexXml;
            StatusLabel.Text = "Converted: " + path;
        }

        internal void Cleanup()
        {
            foreach (IOox converter in usedConverters)
            {
                // Deletes each converter's work folders, including those of failed conversions.
                converter.Cleanup();
            }
            usedConverters.Clear();
        }
    }
}
