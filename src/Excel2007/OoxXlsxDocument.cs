/*
 * Turns a spreadsheet package into HTML or into a plain-text thumbnail. Open goes through
 * OpenPath, which can point FilePath at a converted copy of an old binary file, and Ready then
 * opens the package and loads it into document. Both ToMemory methods hand WriteSheets to
 * WriteMemory. WriteSheets walks document.Items in order, and while it runs the fields sheets and
 * currentSheet identify the sheet being written. LinkTarget and WriteDrawing read those fields to
 * find that sheet's name and package part. WriteRows pads skipped rows and columns with blank
 * cells so each value lands in its column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Xml;
using MSOffice.Html;

namespace MSOffice.Excel2007
{
	/// <summary>
	/// ProgId, Guid and the DispId numbers on the members fix how COM clients create this class and
	/// call its methods, so changing them changes that public surface.
	/// </summary>
	[ProgId("OXF.Xls")]
	[Guid("6D0C1240-9518-459C-A958-FBD31DC22042")]
	[ComSourceInterfaces(typeof(IEventSource))]
	[ComVisible(true)]
	public class OoxXlsxDocument : OoxBase, IOox
	{
		//ブックを有するパート
		ooxExcel document;
		//書いているシート（0 から）とシートの一覧
		private int currentSheet = -1;
		/// <summary>
		/// Holds only the SheetData items of document.Items, in their order, so
		/// sheets[currentSheet] is the sheet being written and index n maps to the anchor
		/// sht_{n+1}.
		/// </summary>
		private List<PackageItem> sheets;

		/// <summary>
		/// The delegate runs only after Package.Open has succeeded inside OpenPackage, so document
		/// is always built on the freshly opened _package.
		/// </summary>
		private bool Ready()
		{
			return OpenPackage(delegate
			{
				document = new ooxExcel(ref _package);
				return document.LoadPackage();
			});
		}

		[DispId(2)]
		public bool Open(String path)
		{
			// Short-circuit order matters: Ready reads FilePath, which only OpenPath sets, and a
			// false from OpenPath skips opening altogether.
			return OpenPath(path) && Ready();
		}

		[DispId(5)]
		public override void ToMemoryHtml(ref string Storage, ref ulong Length)
		{
			// Before any Open has built document, nothing is written and Storage and Length keep
			// the values passed in.
			if (document != null)
			{
				WriteMemory(ref Storage, ref Length, false, WriteSheets);
			}
		}

		[DispId(6)]
		public override void ToMemoryThumbnail(ref string Storage, ref ulong Length)
		{
			if (document != null)
			{
				WriteMemory(ref Storage, ref Length, true, WriteSheets);
			}
		}

		[DispId(10)]
		public bool IsSupportFile(string Ext)
		{
			// Array.IndexOf compares exactly, so Ext must be lower case without a dot: "xlsx"
			// matches, ".xlsx" and "XLSX" do not.
			return FindExtension(Ext, new string[] { "xls", "xlt", "xla", "xlsx", "xlsm", "xltx", "xltm" });
		}

		[DispId(12)]
		public bool IsOldSupportFile(string Ext)
		{
			return FindExtension(Ext, new string[] { "xls", "xlt", "xla" });
		}

		private void WriteSheets(ref CustumHtmlTextWriter htmlWriter)
		{
			// Built before the loop so Parse_Progress knows the total and LinkTarget can map a
			// sheet name to its anchor number.
			sheets = document.Items.FindAll(item => item.Type == PackageItem.ExlPackageItemType.SheetData);
			// Reset on every call, because HTML and thumbnail output each walk the items from the
			// start.
			currentSheet = -1;
			foreach (PackageItem pkgItem in document.Items)
			{
				if (pkgItem.Type == PackageItem.ExlPackageItemType.SheetData)
				{
					// Counts sheets only, so a Drawing item that follows a sheet in Items is drawn
					// with that sheet's part.
					currentSheet++;
					SheetData sheet = (SheetData)pkgItem;
					// Thumbnail text is each sheet name on its own line followed by tab-separated
					// rows, and it stops once WrittenCount passes the 1024-character limit.
					if (htmlWriter.Thumbnail)
					{
						htmlWriter.WriteLine(sheet.SheetName);
						WriteRows(sheet, ref htmlWriter);
						if (htmlWriter.WrittenCount > Thumbnail)
						{
							break;
						}
						continue;
					}
					// For example, the third of five sheets reports (3, 5).
					Parse_Progress(currentSheet + 1, sheets.Count);
					string anchor = String.Format("sht_{0}", currentSheet + 1);
					// The second sheet gets the anchor "sht_2", and the index XML links to
					// FilePath#sht_2 through this item.
					XmlItems.Add(new MSOfficeXmlItem(sheet.SheetName, String.Format("{0}#{1}", FilePath, anchor)));
					htmlWriter.WriteLine(@"<h1><a name=""{0}""><strong>{1}</strong></a></h1>", anchor, HttpUtility.HtmlEncode(sheet.SheetName));
					// An empty sheet still gets its heading and anchor, but no table.
					if (!sheet.Empty)
					{
						htmlWriter.AddAttribute("border", "1");
						htmlWriter.RenderBeginTag("table");
						WriteRows(sheet, ref htmlWriter);
						htmlWriter.RenderEndTag();
					}
				}
				else if (pkgItem.Type == PackageItem.ExlPackageItemType.Drawing && !htmlWriter.Thumbnail)
				{
					WriteDrawing((DrawingItem)pkgItem, ref htmlWriter);
				}
			}
		}

		// 各セルをその列と行に置く
		private void WriteRows(SheetData sheet, ref CustumHtmlTextWriter htmlWriter)
		{
			// addrMgr tracks the address the next written cell would have, so the gap to each real
			// cell's address tells how many blanks to emit.
			CellAddressManager addrMgr = new CellAddressManager();
			addrMgr.SeekBegin();
			foreach (Row row in sheet.Rows)
			{
				if (row.Cells.Count == 0)
				{
					continue;
				}
				string firstAddress = ((Cell)row.Cells[0]).Address;
				// Each pass writes one placeholder row and advances a row until the manager
				// reaches the row of the first cell. A null address skips the padding. Thumbnails
				// advance without writing markup.
				while (firstAddress != null && addrMgr.CompareAddress(firstAddress) > 0)
				{
					if (!htmlWriter.Thumbnail)
					{
						htmlWriter.Write("<tr><td>&nbsp;</td></tr>");
					}
					addrMgr.NextRow();
				}
				if (!htmlWriter.Thumbnail)
				{
					htmlWriter.RenderBeginTag("tr");
				}
				foreach (Cell cell in row.Cells)
				{
					// Writes one empty td per missing column. For cells A1 and C1, A1 is written,
					// the manager stands at B1, and one blank cell is added before C1. IsLimitCell
					// ends the padding at the manager's limit.
					while (cell.Address != null && addrMgr.MakeAddress() != cell.Address && !addrMgr.IsLimitCell())
					{
						if (!htmlWriter.Thumbnail)
						{
							htmlWriter.Write("<td>&nbsp;</td>");
						}
						addrMgr.NextCell();
					}
					WriteCell(cell, ref htmlWriter);
					// Advancing after every written cell keeps the manager one column past the
					// last value.
					addrMgr.NextCell();
				}
				if (htmlWriter.Thumbnail)
				{
					htmlWriter.WriteLine();
					// The limit is also checked per row, so a large sheet stops mid-sheet and
					// WriteSheets then breaks out too.
					if (htmlWriter.WrittenCount > Thumbnail)
					{
						break;
					}
				}
				else
				{
					htmlWriter.RenderEndTag();
				}
				addrMgr.NextRow();
			}
		}

		private string CellText(Cell cell)
		{
			switch (cell.DataType)
			{
				case CellDataType.SharedString:
					int index;
					// A shared string cell stores an index into the shared string table: "3" looks
					// up item 3, while a non-numeric value or a missing item yields null, and
					// WriteString then writes nothing.
					SharedItem item = int.TryParse(cell.Data.Value, out index) ? document.SharedStrings.IndexToSharedItem(index) : null;
					return item == null ? null : item.Text;
				case CellDataType.InlineString:
					return cell.Data.RichText;
				case CellDataType.Boolean:
					// Only "1" becomes TRUE; any other stored value reads as FALSE.
					return cell.Data.Value == "1" ? "TRUE" : "FALSE";
				default:
					// Numbers and other types are shown as their stored text, unformatted.
					return cell.Data.Value;
			}
		}

		private void WriteCell(Cell cell, ref CustumHtmlTextWriter htmlWriter)
		{
			if (htmlWriter.Thumbnail)
			{
				// Thumbnail cells carry no link and end with a tab, so each row reads as
				// tab-separated text.
				WriteString(CellText(cell), null, ref htmlWriter);
				htmlWriter.Write("\t");
				return;
			}
			htmlWriter.RenderBeginTag("td");
			// LinkTarget depends on currentSheet, so it is only valid while WriteSheets is
			// running.
			string href = LinkTarget(cell.Address);
			if (href != null)
			{
				htmlWriter.Write(String.Format(@"<a href=""{0}"">", HttpUtility.HtmlAttributeEncode(href)));
			}
			WriteString(CellText(cell), null, ref htmlWriter);
			if (href != null)
			{
				htmlWriter.Write("</a>");
			}
			htmlWriter.RenderEndTag();
		}

		/// <summary>
		/// The target of the current sheet's hyperlink on this cell: an outside target (RelId) or
		/// the anchor of the sheet that a Location names. Null for none.
		/// </summary>
		private string LinkTarget(string address)
		{
			// Needs currentSheet to index a real sheet, which WriteSheets guarantees before any
			// cell is written.
			string sheetName = ((SheetData)sheets[currentSheet]).SheetName;
			// Links are matched by sheet name and cell reference, and the first match wins.
			Hyperlink link = document.Links.Find(l => l.SheetName == sheetName && l.RefPos == address);
			if (link == null || address == null)
			{
				return null;
			}
			if (link.RelId != null)
			{
				// An outside target is a relationship of the sheet part. A missing relationship,
				// or a javascript: or vbscript: target, leaves the cell without a link.
				PackagePart sheetPart = document.GetSheetPart(currentSheet);
				if (sheetPart == null || !sheetPart.RelationshipExists(link.RelId))
				{
					return null;
				}
				string target = sheetPart.GetRelationship(link.RelId).TargetUri.ToString();
				return IsScriptTarget(target) ? null : target;
			}
			if (link.Location != null)
			{
				// "'Sheet 2'!A1" splits at '!' to "'Sheet 2'", loses its quotes to become "Sheet
				// 2", and if that is the second sheet it returns "#sht_2".
				string target = link.Location.Split('!')[0].Trim('\'');
				int n = sheets.FindIndex(item => ((SheetData)item).SheetName == target);
				return n < 0 ? null : String.Format("#sht_{0}", n + 1);
			}
			return null;
		}

		// シートの描画パートの画像 (xdr:pic → a:blip r:embed)
		private void WriteDrawing(DrawingItem drawing, ref CustumHtmlTextWriter htmlWriter)
		{
			PackagePart sheetPart = document.GetSheetPart(currentSheet);
			// GetRelatedPart returns null for a missing id or an external target, and then nothing
			// is drawn.
			PackagePart drawingPart = GetRelatedPart(_package, sheetPart, drawing.RelId);
			// fileMgr is created only when WriteMemory writes HTML, and pictures are copied
			// through it.
			if (drawingPart == null || fileMgr == null)
			{
				return;
			}
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the drawing XML fetches no external entities or DTDs.
			doc.XmlResolver = null;
			using (Stream stream = drawingPart.GetStream(FileMode.Open, FileAccess.Read))
				doc.Load(stream);
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
			nsMgr.AddNamespace("xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
			nsMgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
			nsMgr.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			// Each embedded picture id is resolved relative to the drawing part, copied into the
			// work space, and shown as an img whose src is the copied file's path.
			foreach (XmlNode embed in doc.SelectNodes("//xdr:pic/xdr:blipFill/a:blip/@r:embed", nsMgr))
			{
				PackagePart picPart = GetRelatedPart(_package, drawingPart, embed.Value);
				if (picPart != null)
				{
					htmlWriter.AddAttribute("src", CopyToWorkSpace(picPart, null));
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Img);
					htmlWriter.RenderEndTag();
					htmlWriter.WriteBreak();
				}
			}
		}
	}
}
