/*
 * Turns a word-processing package into HTML or into a plain-text thumbnail. Open resolves the
 * path, and Ready loads the package into document. Both ToMemory methods then pass WriteBody to
 * WriteMemory. WriteBody walks the top-level paragraphs and tables, then writes the last section's
 * headers and footers. Inline content recurses through WriteItems and DispatchPackageItem. The
 * field openList records which list tag is open; SetList closes or opens tags so that consecutive
 * numbered paragraphs of one kind share a single ul or ol. In thumbnail mode no markup is written,
 * and the walk stops once the text passes the limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using MSOffice.Html;

namespace MSOffice.Word2007
{
	[ProgId("OXF.Doc")]
	[Guid("D13EC88A-7D05-4531-83B0-9C2D2A33341F")]
	[ComSourceInterfaces(typeof(IEventSource))]
	[ComVisible(true)]
	public class OoxDocxDocument : OoxBase, IOox
	{
		//文書を有するパート
		PackageDocPKGManager document;
		//開いている箇条書き
		NumberingType openList = NumberingType.None;

		private bool Ready()
		{
			return OpenPackage(delegate
			{
				document = new PackageDocPKGManager(ref _package);
				return document.LoadPackage();
			});
		}

		[DispId(2)]
		public bool Open(String path)
		{
			// Ready runs only when OpenPath has set FilePath.
			return OpenPath(path) && Ready();
		}

		[DispId(5)]
		public override void ToMemoryHtml(ref string Storage, ref ulong Length)
		{
			// Until a successful Ready has built document, nothing is written.
			if (document != null)
			{
				WriteMemory(ref Storage, ref Length, false, WriteBody);
			}
		}

		[DispId(6)]
		public override void ToMemoryThumbnail(ref string Storage, ref ulong Length)
		{
			if (document != null)
			{
				WriteMemory(ref Storage, ref Length, true, WriteBody);
			}
		}

		[DispId(10)]
		public bool IsSupportFile(string Ext)
		{
			// Matched exactly, so the extension must come lower case and without its dot.
			return FindExtension(Ext, new string[] { "doc", "docx", "docm", "dotx", "dotm" });
		}

		[DispId(12)]
		public bool IsOldSupportFile(string Ext)
		{
			return FindExtension(Ext, new string[] { "doc" });
		}

		private void WriteBody(ref CustumHtmlTextWriter htmlWriter)
		{
			// Reset on each call, so the thumbnail pass after the HTML pass does not believe a
			// list is still open.
			openList = NumberingType.None;
			int current = 0;
			foreach (PackageItem pkgItem in document.Items)
			{
				current++;
				if (!htmlWriter.Thumbnail)
				{
					// Counts every top-level item, so item 4 of 10 reports (4, 10) whatever its
					// type.
					Parse_Progress(current, document.Items.Count);
				}
				if (pkgItem.Type == PackageItem.DocPackageItemType.Paragraph)
				{
					WriteBodyParagraph((PackageParagraph)pkgItem, ref htmlWriter);
				}
				else if (pkgItem.Type == PackageItem.DocPackageItemType.Table)
				{
					// A table ends any open list first, so list items never wrap a table.
					SetList(NumberingType.None, ref htmlWriter);
					WriteTable((PackageTable)pkgItem, ref htmlWriter);
				}
				// The thumbnail stops right after the item that passes 1024 characters, and the
				// closing section's headers are then skipped.
				if (htmlWriter.Thumbnail && htmlWriter.WrittenCount > Thumbnail)
				{
					return;
				}
			}
			// WriteSection also closes a list still open after the last paragraph.
			WriteSection(document.LastSection, ref htmlWriter);
		}

		// 番号付きの段落は一つの <ul> か <ol> の項目になる
		private void WriteBodyParagraph(PackageParagraph Paragraph, ref CustumHtmlTextWriter htmlWriter)
		{
			NumberingType numType = document.GetNumberingType(Paragraph.Property.NumPr);
			SetList(numType, ref htmlWriter);
			// The thumbnail writes numbered paragraphs as plain lines without list markup.
			if (numType == NumberingType.None || htmlWriter.Thumbnail)
			{
				WriteParagraph(Paragraph, ref htmlWriter);
			}
			else
			{
				// A list item holds the paragraph's items without the break that WriteParagraph
				// adds.
				htmlWriter.RenderBeginTag("li");
				WriteItems(Paragraph.Items, ref htmlWriter);
				htmlWriter.RenderEndTag();
			}
			// A paragraph that ends a section is followed by that section's headers and footers.
			if (Paragraph.Property.SectionSeparator)
			{
				WriteSection(Paragraph.Property.Section, ref htmlWriter);
			}
		}

		private void SetList(NumberingType numType, ref CustumHtmlTextWriter htmlWriter)
		{
			// Keeps the current list for the same type. For the sequence Bullet, Bullet, numbered,
			// None, one ul is opened with two items, then closed as an ol opens with one item, and
			// then the ol is closed.
			if (numType == openList || htmlWriter.Thumbnail)
			{
				return;
			}
			if (openList != NumberingType.None)
			{
				// Each li is closed inside WriteBodyParagraph, so the innermost open tag here is
				// the list itself.
				htmlWriter.RenderEndTag();
			}
			if (numType != NumberingType.None)
			{
				htmlWriter.RenderBeginTag(numType == NumberingType.Bullet ? "ul" : "ol");
			}
			openList = numType;
		}

		// セクションの終わりにそのヘッダーとフッターを書く
		private void WriteSection(PackageSection Section, ref CustumHtmlTextWriter htmlWriter)
		{
			SetList(NumberingType.None, ref htmlWriter);
			// An id shared by several header or footer kinds is written once per section, and
			// entries without an id are skipped.
			List<string> written = new List<string>();
			foreach (PackageHeaderFooter headerFooter in Section.HeaderFooters)
			{
				if (headerFooter.Id == null || written.Contains(headerFooter.Id))
				{
					continue;
				}
				written.Add(headerFooter.Id);
				foreach (PackageParagraph para in document.GetHeaderFooter(headerFooter.Id))
				{
					WriteParagraph(para, ref htmlWriter);
				}
			}
		}

		private void WriteParagraph(PackageParagraph Paragraph, ref CustumHtmlTextWriter htmlWriter)
		{
			WriteItems(Paragraph.Items, ref htmlWriter);
			// Thumbnail paragraphs end with a newline, while HTML paragraphs end with a br.
			if (htmlWriter.Thumbnail)
			{
				htmlWriter.WriteLine();
			}
			else
			{
				htmlWriter.WriteBreak();
			}
		}

		private void WriteItems(List<PackageItem> Items, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}
		}

		private void WriteRun(PackageRun Run, ref CustumHtmlTextWriter htmlWriter)
		{
			WriteItems(Run.Items, ref htmlWriter);
		}

		private void WriteBookmark(PackageBookmark Bookmark, ref CustumHtmlTextWriter htmlWriter)
		{
			// Resolves the bookmark name to the id that hyperlinks with a matching anchor also
			// use. An unknown name writes nothing, and so does the thumbnail.
			string id = document.Bookmarks.GetBookmarkIdForName(Bookmark.Name);
			if (id == null || htmlWriter.Thumbnail)
			{
				return;
			}
			htmlWriter.Write(String.Format(@"<a name=""{0}""></a>", id));
			// Lists the bookmark in the index XML as FilePath#id.
			XmlItems.Add(new MSOfficeXmlItem(Bookmark.Name, String.Format("{0}#{1}", FilePath, id)));
		}

		private void WriteHyperlink(Hyperlink Link, ref CustumHtmlTextWriter htmlWriter)
		{
			string href = null;
			// A relationship id takes priority over an anchor. A missing relationship, or a
			// javascript: or vbscript: target, leaves href null, so the runs are written without a
			// link.
			if (Link.RelId != null)
			{
				PackageRelationship pkgRel = document.GetRelationship(Link.RelId);
				if (pkgRel != null && !IsScriptTarget(pkgRel.TargetUri.ToString()))
				{
					href = pkgRel.TargetUri.ToString();
				}
			}
			else if (Link.Anchor != null)
			{
				string id = document.Bookmarks.GetBookmarkIdForName(Link.Anchor);
				if (id != null)
				{
					href = "#" + id;
				}
			}
			if (href != null && !htmlWriter.Thumbnail)
			{
				htmlWriter.Write(String.Format(@"<a href=""{0}"">", HttpUtility.HtmlAttributeEncode(href)));
			}
			foreach (PackageRun run in Link.Runs)
			{
				WriteRun(run, ref htmlWriter);
			}
			if (href != null && !htmlWriter.Thumbnail)
			{
				htmlWriter.Write("</a>");
			}
		}

		private void WriteImage(PackageImage Image, ref CustumHtmlTextWriter htmlWriter)
		{
			// SmartArt is written as its drawing's texts, one line each, in both modes.
			if (Image.Type == PackageItem.DocPackageItemType.SmartArt)
			{
				foreach (string text in document.GetDrawingTexts(Image.Id))
				{
					WriteString(text, null, ref htmlWriter);
					if (htmlWriter.Thumbnail)
					{
						htmlWriter.WriteLine();
					}
					else
					{
						htmlWriter.WriteBreak();
					}
				}
				return;
			}
			PackagePart Part = document.GetPart(Image.Id);
			// Pictures appear only in HTML, because fileMgr exists only after WriteMemory has
			// written HTML.
			if (Part == null || fileMgr == null || htmlWriter.Thumbnail)
			{
				return;
			}
			// The image's own file name is used when it has one; otherwise the part's name is
			// used.
			htmlWriter.AddAttribute("src", CopyToWorkSpace(Part, Image.FileName));
			htmlWriter.AddAttribute("width", Image.Width.ToString());
			htmlWriter.AddAttribute("height", Image.Height.ToString());
			htmlWriter.AddAttribute("alt", Image.AltName ?? String.Empty);
			htmlWriter.RenderBeginTag(HtmlTextWriterTag.Img);
			htmlWriter.RenderEndTag();
		}

		private void WriteRuby(PackageRuby Ruby, ref CustumHtmlTextWriter htmlWriter)
		{
			// A ruby whose parts are not ready is skipped entirely.
			if (!Ruby.Ready())
			{
				return;
			}
			if (htmlWriter.Thumbnail)
			{
				// The thumbnail keeps only the base text and drops the reading.
				WriteRun(Ruby.rbBase.InnerRun, ref htmlWriter);
				return;
			}
			htmlWriter.Write("<ruby>");
			WriteRun(Ruby.rbBase.InnerRun, ref htmlWriter);
			htmlWriter.Write("<rt>");
			WriteRun(Ruby.rbText.InnerRun, ref htmlWriter);
			htmlWriter.Write("</rt></ruby>");
		}

		private void WriteTable(PackageTable Table, ref CustumHtmlTextWriter htmlWriter)
		{
			// The thumbnail drops all table markup and writes each cell paragraph as its own line.
			if (!htmlWriter.Thumbnail)
			{
				htmlWriter.AddAttribute("border", "1");
				htmlWriter.RenderBeginTag("table");
			}
			foreach (TblRow Row in Table.Rows)
			{
				if (!htmlWriter.Thumbnail)
				{
					htmlWriter.RenderBeginTag("tr");
				}
				foreach (TblCell Cell in Row.Cells)
				{
					if (!htmlWriter.Thumbnail)
					{
						// The cell width is written as the property holds it, without unit
						// conversion.
						htmlWriter.AddAttribute("width", Cell.CellProp.Width.ToString());
						htmlWriter.RenderBeginTag("td");
					}
					foreach (PackageParagraph para in Cell.Paras)
					{
						WriteParagraph(para, ref htmlWriter);
					}
					if (!htmlWriter.Thumbnail)
					{
						htmlWriter.RenderEndTag();
					}
				}
				if (!htmlWriter.Thumbnail)
				{
					htmlWriter.RenderEndTag();
				}
			}
			if (!htmlWriter.Thumbnail)
			{
				htmlWriter.RenderEndTag();
			}
		}

		private void DispatchPackageItem(PackageItem pkgItem, ref CustumHtmlTextWriter htmlWriter)
		{
			switch (pkgItem.Type)
			{
				case PackageItem.DocPackageItemType.Run:
					// A run recurses through WriteItems back into this switch for its own items.
					WriteRun((PackageRun)pkgItem, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Text:
					WriteString(((PackageText)pkgItem).Text, ((PackageText)pkgItem).CharFormat, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Bookmark:
					WriteBookmark((PackageBookmark)pkgItem, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Hyperlink:
					WriteHyperlink((Hyperlink)pkgItem, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Image:
				// Both types share WriteImage, which branches on the type.
				case PackageItem.DocPackageItemType.SmartArt:
					WriteImage((PackageImage)pkgItem, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Ruby:
					WriteRuby((PackageRuby)pkgItem, ref htmlWriter);
					break;
				case PackageItem.DocPackageItemType.Picture:
					// A picture's text paragraphs are written like body paragraphs, each ending in
					// a break or a newline.
					foreach (PackageParagraph para in ((PackagePicture)pkgItem).Paras)
					{
						WriteParagraph(para, ref htmlWriter);
					}
					break;
				default:
					// An OLE object writes nothing: its data has no readable member.
					break;
			}
		}
	}
}
