/*
 * Exposes a PowerPoint reader to COM. It opens a package, builds a slide tree through
 * ooxPowerpoint and renders that tree either to HTML text or to a short plain-text thumbnail. Open
 * picks the path, converting through OfcManager when that manager handles the file, and Ready
 * loads the package. ToMemoryHtml or ToMemoryThumbnail then walks each slide's shape tree down
 * through shapes, pictures, tables, paragraphs, runs and text. The field nowSlideIndex tells
 * WritePicture and WriteText which slide is being rendered, so they can resolve relationship ids
 * against that slide's part. ToMemoryHtml also fills XmlItems, which ToMemoryIndexXml turns into
 * an index.
 */
using System;

namespace MSOffice.PowerPoint2007
{
	using System.Xml;
	using UsefulClasses;
	using System.IO;
	using System.IO.Packaging;
	using System.Web;
	using System.Web.UI;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// The DispId on each public method fixes the dispatch number that COM clients bind to, so
	/// these numbers must stay stable.
	/// </summary>
	[ComVisible(true), Guid("89BC513F-EE79-4442-BD3D-0C3582B4604D"), ProgId("OXF.Ppt"), ComSourceInterfaces(typeof(IEventSource))]
	public class OoxPptxDocument: OoxBase, IOox
	{
		
		/// <summary>
		/// Set by Ready before the package is parsed; ToMemoryHtml and ToMemoryThumbnail return at
		/// once while it is null.
		/// </summary>
		private ooxPowerpoint document;
		/// <summary>
		/// Zero-based index of the slide being rendered, in the same order as ooxPowerpoint.Slides
		/// and its slide parts; each render loop updates it before writing that slide's shapes.
		/// </summary>
		private int nowSlideIndex = -1;
		
		~OoxPptxDocument()
		{

		}
		
		
		/// <summary>
		/// Opens the package at FilePath and parses it; on an open, construction or load failure
		/// the package is closed and cleared so a later Close has nothing left to release.
		/// </summary>
		private bool Ready()
		{
			// A package left open by an earlier Open is closed first.
			Close();
			try
			{
				_package = Package.Open(FilePath, FileMode.Open);
				document = new ooxPowerpoint(ref _package);
				return document.LoadPackage();
			}
			catch
			{
				if (_package != null)
				{
					_package.Close();
					_package = null;
				}
				return false;
			}
		}
		
		[DispId(1)]
		public void ToHtml(string path){}
		
		[DispId(2)]
		public bool Open(string path)
		{
			// OfcManager is created on first use from OfcDir, so SetOfcFolderPath only takes
			// effect if it runs before the first Open or Cleanup.
			if (ofcMgr == null) ofcMgr = new OfcManager(OfcDir);
			if (ofcMgr.IsSupportFile(path))
			{
				// An empty converted path means no conversion exists yet, so FileConvert runs and
				// the path is fetched again; if conversion fails, Open returns false without
				// opening any package.
				if (ofcMgr.GetConvertedFilePath(path) != string.Empty) FilePath = ofcMgr.GetConvertedFilePath(path);
				else if (ofcMgr.FileConvert(path)) FilePath = ofcMgr.GetConvertedFilePath(path);
				else return false;
			}
			else
				FilePath = path;
			// Open returns Ready's result, which is false when the package cannot be opened or
			// loaded.
			return Ready();
		}
		
		[DispId(3)]
		public void Close()
		{
			// Clearing the field after closing makes a second Close do nothing.
			if (_package != null)
			{
				_package.Close();
				_package = null;
			}
		}
		
		[DispId(4)]
		public void ToThumbnail(string path){}
		
		[DispId(5)]
		public void ToMemoryHtml(ref string Storage, ref ulong Length)
		{
			// With no parsed tree, Storage and Length keep whatever values the caller passed in.
			if (document == null) return;
			
			Parse_Start();
			using(StringWriter SW = new StringWriter())
			{
				
				using(CustumHtmlTextWriter htmlWriter = new CustumHtmlTextWriter(SW))
				{
					// FileManager is created lazily from UrlBase, so SetUrlBase must run before
					// the first render; WritePicture uses it for the image folder.
					if (fileMgr == null) fileMgr = new FileManager(UrlBase);
					
					// PowerPointのスライドループ
					int nowSlideIndex = 0;
					htmlWriter.Title = string.Format("{0}", Path.GetFileName(FilePath));
					htmlWriter.Charset = "shift-jis";
					
					htmlWriter.WriteBeforeBody();
					
					foreach(Slide slide in document.Slides)
					{
						// The local counter shadows the field. The field gets the zero-based index
						// used for part lookups, and the local becomes one-based after the
						// increment and is used for labels. Example: the third slide stores 2 in
						// the field and gets the label スライド3 and the anchor sld_3.
						this.nowSlideIndex = nowSlideIndex;
						nowSlideIndex++;
						string SliderName = string.Format("スライド{0}", nowSlideIndex);
						string ref_anchor = string.Format("sld_{0}", nowSlideIndex);
						string Url = string.Format("{0}#{1}", FilePath, ref_anchor);
						// Each slide adds one index entry whose URL points to the slide's anchor
						// inside FilePath; nothing here clears XmlItems, so repeated renders keep
						// adding entries.
						XmlItems.Add(new MSOfficeXmlItem(SliderName, Url));
						
						htmlWriter.WriteLine("<h1><a name=\"{0}\"><strong>{1}</strong></a></h1>", ref_anchor, SliderName);
						htmlWriter.WriteBreak();
						
						foreach(PackageItem packItem in slide.Items)
						{
							if (packItem.Type == PackageItem.PptPackageItemType.ShapeTree)
							{
								WriteShapeTree((ShapeTree)packItem, ref htmlWriter);
							}
						}
					}
					htmlWriter.WriteAfterBody();
					// Length is the character count of the string, not an encoded byte count.
					Storage = SW.ToString();
					Length = (ulong)Storage.Length;
					htmlWriter.Flush();
					htmlWriter.Close();
				}
			}
		}
		
		[DispId(6)]
		public void ToMemoryThumbnail(ref string Storage, ref ulong Length)
		{
			if (document == null) return;
			
			using(StringWriter SW = new StringWriter())
			{
				
				using(CustumHtmlTextWriter htmlWriter = new CustumHtmlTextWriter(SW))
				{
					
					// PowerPointのスライドループ
					int nowSlideIndex = 0;
					// In thumbnail mode the writer counts what it writes, paragraphs end with
					// plain newlines and tables are flattened to text.
					htmlWriter.Counted = true;
					htmlWriter.Thumbnail = true;
					foreach(Slide slide in document.Slides)
					{
						this.nowSlideIndex = nowSlideIndex;
						nowSlideIndex++;
						htmlWriter.WriteLine("スライド{0}", nowSlideIndex);
						
						foreach(PackageItem packItem in slide.Items)
						{
							if (packItem.Type == PackageItem.PptPackageItemType.ShapeTree)
							{
								WriteShapeTree((ShapeTree)packItem, ref htmlWriter);
							}
							// The inner break leaves only the item loop, so the same check after
							// it is needed to stop the slide loop. The count is checked after each
							// shape tree, so output can go past the limit by up to one tree.
							if (htmlWriter.WrittenCount > Thumbnail)
								break;
						}
						if (htmlWriter.WrittenCount > Thumbnail)
							break;
					}
					Storage = SW.ToString();
					Length = (ulong)Storage.Length;
					htmlWriter.Flush();
					htmlWriter.Close();
				}
			}
		}
		
		[DispId(7)]
		public void ToMemoryIndexXml(ref string Storage, string UrlBase)
		{
			// Within this class XmlItems gains entries only in ToMemoryHtml, so that render must
			// run first for slide entries to appear.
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
			if (ofcMgr == null) ofcMgr = new OfcManager(OfcDir);
			ofcMgr.DeleteWorkSpace();
		}
		
		[DispId(10)]
		public bool IsSupportFile(string Ext)
		{
			// Matching is exact and case-sensitive, with no leading dot: "pptx" matches, but
			// "PPTX" and ".pptx" do not.
			string[] SupportFiles = {"ppt", "pot", "pps", "pptx", "pptm", "potx", "potm", "ppsx", "ppsm"};
			
			foreach(string filter in SupportFiles)
				if (filter ==Ext) return true;

			return false;
		}
		
		[DispId(11)]
		public void SetOfcFolderPath(string OfcDirPath)
		{
			OfcDir = OfcDirPath;
		}
		
		[DispId(12)]
		public bool IsOldSupportFile(string Ext)
		{
			// A three-extension subset of the IsSupportFile list, using the same exact-match rule.
			string[] SupportFiles = {"ppt", "pot", "pps"};
			
			foreach(string filter in SupportFiles)
				if (filter ==Ext) return true;

			return false;
		}
		
		/// <summary>
		/// Renders only shapes, pictures and graphic frames; any other item type in the tree is
		/// skipped.
		/// </summary>
		private void WriteShapeTree(ShapeTree ShpTree, ref CustumHtmlTextWriter htmlWriter)
		{
			// 図形リスト
			foreach(PackageItem packItem in ShpTree.Items)
			{
				if (packItem.Type == PackageItem.PptPackageItemType.Shape)
				{
					WriteShape((Shape)packItem, ref htmlWriter);
				}
				else if (packItem.Type == PackageItem.PptPackageItemType.Picture)
				{
					WritePicture((Picture)packItem, ref htmlWriter);
				}
				else if (packItem.Type == PackageItem.PptPackageItemType.GraphicFrame)
				{
					WriteGraphicFrame((GraphicFrame)packItem, ref htmlWriter);
				}
			}
		}
		
		private void WriteShape(Shape Shp, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach(PackageItem packItem in Shp.Items)
			{
				if (packItem.Type == PackageItem.PptPackageItemType.TextBody)
				{
					WriteTextBody((TextBody)packItem, ref htmlWriter, false);
				}
			}
		}
		
		private void WritePicture(Picture Pic, ref CustumHtmlTextWriter htmlWriter)
		{
			// A picture with no relationship id, or whose id has no relationship on the current
			// slide, writes nothing.
			if (Pic.Id == string.Empty) return;
			PackagePart slidePackPart = document.GetSlidePart(nowSlideIndex);
			PackageRelationship pkgRel = slidePackPart.GetRelationship(Pic.Id);
			if (pkgRel == null) return;
			if (fileMgr == null) return;
			// The relationship target is relative to the slide part, so it is resolved against the
			// source URI to get the picture part's URI.
			Uri picUri = PackUriHelper.ResolvePartUri(pkgRel.SourceUri, pkgRel.TargetUri);
			if (picUri == null) return;
			
			PackagePart picPart = document.GetPackage().GetPart(picUri);
			
			// The copy is named after Pic.FileName, or after the last segment of the part URI when
			// that is empty, and goes into the workspace folder for FilePath; FileMode.Create
			// overwrites a file of the same name.
			string PictureFileName = Path.GetFileName(Pic.FileName);
			
			if (String.IsNullOrEmpty(PictureFileName))
			{
				PictureFileName = Path.GetFileName(picUri.ToString());
			}
			if (String.IsNullOrEmpty(PictureFileName)) return;
			string PictureFilePath = Path.Combine(fileMgr.GetWorkSpaceDir(FilePath), PictureFileName);
			
			// 画像
			FileStream fOutputStream = null ;
			using (Stream picStream = picPart.GetStream())
			using(fOutputStream = new FileStream(PictureFilePath, FileMode.Create, FileAccess.Write))
				StreamController.CopyStream(picStream, fOutputStream);
			
			// 画像サイズ
			int PicWidth = 0 , PicHeight = 0;
			// The size comes from the part that the slide's rId1 relationship points to, taken
			// from the placeholder shape whose type and idx both equal the picture's PicType and
			// PicIndex.
			PackageRelationship layoutPackRel = slidePackPart.GetRelationship("rId1");
			
			if (layoutPackRel != null)
			{
				Uri layoutUri = PackUriHelper.ResolvePartUri(layoutPackRel.SourceUri, layoutPackRel.TargetUri);
				if (layoutUri != null)
				{
					PackagePart layoutPackPart = document.GetPackage().GetPart(layoutUri);
					XmlDocument layoutDoc = new XmlDocument();
					layoutDoc.XmlResolver = null;
					using (Stream layoutStream = layoutPackPart.GetStream(FileMode.Open, FileAccess.Read))
						layoutDoc.Load(layoutStream);
					XmlNamespaceManager layoutNsmgr = new XmlNamespaceManager(layoutDoc.NameTable);
					layoutNsmgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
					layoutNsmgr.AddNamespace("p", "http://schemas.openxmlformats.org/presentationml/2006/main");
					
					XmlNode spTree = layoutDoc.SelectSingleNode("//p:spTree", layoutNsmgr);

					if (spTree == null) return;
						
					foreach(XmlNode shape in spTree)
					{
						XmlNode type = shape.SelectSingleNode("p:nvSpPr/p:nvPr/p:ph/@type", layoutNsmgr);
						XmlNode idx  = shape.SelectSingleNode("p:nvSpPr/p:nvPr/p:ph/@idx",  layoutNsmgr);
						// The loop does not stop at a match, so the last matching shape decides
						// the size.
						if (type != null && idx != null && type.Value == Pic.PicType && idx.Value == Pic.PicIndex)
						{
							XmlNode cx = shape.SelectSingleNode("p:spPr/a:xfrm/a:ext/@cx", layoutNsmgr);
							XmlNode cy = shape.SelectSingleNode("p:spPr/a:xfrm/a:ext/@cy", layoutNsmgr);
							if (cx != null && cy != null)
							{
								// Extents are in EMUs, and 9525 EMUs make one pixel at 96 DPI. A
								// cx of 1828800 gives 192 pixels, and integer division drops any
								// remainder.
								PicWidth = int.Parse(cx.Value) / 9525;
								PicHeight = int.Parse(cy.Value) / 9525;
							}
						}
					}
				}
			}
			
			// AddAttribute queues attributes for the next RenderBeginTag, so all three must be
			// added before the Img tag is begun.
			htmlWriter.AddAttribute("src", PictureFilePath);
			// A size of zero means no placeholder or extent matched, and 30% is written instead.
			htmlWriter.AddAttribute("width", PicWidth != 0 ? PicWidth.ToString() : "30%");
			htmlWriter.AddAttribute("height", PicHeight != 0 ? PicHeight.ToString() : "30%");
			
			htmlWriter.RenderBeginTag(HtmlTextWriterTag.Img);
			htmlWriter.RenderEndTag();
			htmlWriter.WriteBreak();
		}
		
		private void WriteGraphicFrame(GraphicFrame grpFrame, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach(PackageItem item in grpFrame.Items)
				WriteGraphic((Graphic)item, ref htmlWriter);
		}

		private void WriteTextBody(TextBody txBody, ref CustumHtmlTextWriter htmlWriter, bool InTabel)
		{
			// TextBodyの中のParagraph(段落)
			foreach (PackageItem packItem in txBody.Items)
			{
				WriteParagraph((PackageParagraph)packItem, ref htmlWriter);
				if (!htmlWriter.Thumbnail)
				{
					// WriteParagraph writes no break for an empty paragraph, so inside a table a
					// non-breaking space is written instead, which keeps the cell from being left
					// empty.
					if (InTabel)
						if (((PackageParagraph)packItem).Items.Count == 0)
							htmlWriter.Write("&nbsp;");
				}
			}
		}

		private void WriteGraphic(Graphic Grp, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem packItem in Grp.Items)
			{
				if (packItem.Type == PackageItem.PptPackageItemType.Table)
				{
					WriteTable((PackageTbl)packItem, ref htmlWriter);
				}
			}
		}
		
		// Runの集合
		private void WriteParagraph(PackageParagraph Paragraph, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem TextItem in Paragraph.Items)
			{
				if (TextItem.Type == PackageItem.PptPackageItemType.Run)
				{
					WriteRun((PackageRun)TextItem, ref htmlWriter);
				}
			}
			// Only paragraphs that have runs end a line, so empty paragraphs add no blank line;
			// thumbnails end the line with a newline and HTML with a break tag.
			if (Paragraph.Items.Count > 0)
			{
				if (htmlWriter.Thumbnail)
					htmlWriter.WriteLine();
				else
					htmlWriter.WriteBreak();
			}
		}
		
		// GDIで言うところの飾りが一致する要素に対してsplitした文字列の後半部分になる
		private void WriteRun(PackageRun Run, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem TextItem in Run.Items)
			{
				if (TextItem.Type == PackageItem.PptPackageItemType.Text)
				{
					WriteText((PackageText)TextItem, Run.Property,  ref htmlWriter);
				}
			}
		}
		
		// Runの中身の文字列
		private void WriteText(PackageText PackText, RunProperty RunProp, ref CustumHtmlTextWriter htmlWriter)
		{
			if (PackText.Text != null)
			{
				string html = PackText.Text;
				// The run text is escaped before the tags are wrapped around it, so the formatting
				// tags stay markup while characters in the text itself are escaped.
				htmlWriter.EscapeString(ref html);
				if (RunProp != null)
				{
					PackageCharFormat CharFormat = RunProp.Format;
					
					// The wrapping order fixes the nesting: bold is innermost, then italic,
					// underline and strikeout, with a link outermost. Bold plus underline on "x"
					// gives <u><b>x</b></u>.
					if (CharFormat.Bold)
					{
						html = string.Format("<b>{0}</b>", html);
					}
					if (CharFormat.Italic)
					{
						html = string.Format("<i>{0}</i>", html);
					}
					if (CharFormat.UnderLine)
					{
						html = string.Format("<u>{0}</u>", html);
					}
					if (CharFormat.Strikeout)
					{
						html = string.Format("<s>{0}</s>", html);
					}
					
					if (RunProp.RelId != string.Empty)
					{
						// The relationship id is looked up on the current slide's part, so
						// nowSlideIndex must point at the slide that owns this run.
						PackagePart slidePackPart = document.GetSlidePart(nowSlideIndex);
						PackageRelationship pkgRel = slidePackPart.GetRelationship(RunProp.RelId);
						// A link is written only when the relationship exists and its target is
						// not a script or data scheme; the target is attribute-encoded before it
						// goes into href.
						if (pkgRel != null && !IsScriptUri(pkgRel.TargetUri))
						{
							html = string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(pkgRel.TargetUri.ToString()), html);
						}
					}
				}
				htmlWriter.Write(html);
			}
		}
		
		private static bool IsScriptUri(Uri target)
		{
			// A null target counts as a script, so no link is written for it.
			if (target == null) return true;
			string scheme;
			if (target.IsAbsoluteUri)
			{
				scheme = target.Scheme;
			}
			else
			{
				// For a relative URI, the scheme is the trimmed text before the first colon; no
				// colon, or a colon at the start, means no scheme. Example: " VBScript:x" becomes
				// "vbscript" after trimming and lower-casing, and is rejected.
				string s = target.OriginalString.Trim();
				int colon = s.IndexOf(':');
				if (colon <= 0) return false;
				scheme = s.Substring(0, colon);
			}
			scheme = scheme.Trim().ToLowerInvariant();
			return scheme == "javascript" || scheme == "vbscript" || scheme == "data";
		}
		
		private void WriteTable(PackageTbl Table, ref CustumHtmlTextWriter htmlWriter)
		{
			// Thumbnail mode writes each cell's text bodies in row order with no table markup; the
			// cast holds because BuildCell adds only TextBody items.
			if (htmlWriter.Thumbnail)
			{
				foreach (TblRow row in Table.Rows)
					foreach (TblCell cell in row.Cells)
						foreach (PackageItem cellItem in cell.Items)
							WriteTextBody((TextBody)cellItem, ref htmlWriter, true);
				return;
			}
			htmlWriter.AddAttribute("border", "1");
			htmlWriter.RenderBeginTag("table");
			foreach (TblRow row in Table.Rows)
			{
				htmlWriter.RenderBeginTag("tr");
				foreach (TblCell cell in row.Cells)
				{
					// The width comes from the cell's CellProp and applies to the td that is begun
					// next.
					htmlWriter.AddAttribute("width", cell.CellProp.Width.ToString());
					htmlWriter.RenderBeginTag("td");
					foreach (PackageItem cellItem in cell.Items)
					{
						if (cellItem.Type == PackageItem.PptPackageItemType.TextBody)
						{
							WriteTextBody((TextBody)cellItem, ref htmlWriter, true);
						}
					}
					htmlWriter.RenderEndTag();	//td
				}
				htmlWriter.RenderEndTag();	// tr
			}
			htmlWriter.RenderEndTag();	// table
		}
		
		private void WriteSlideData(SlideData slideData, ref CustumHtmlTextWriter htmlWriter)
		{
		}
	}
}
