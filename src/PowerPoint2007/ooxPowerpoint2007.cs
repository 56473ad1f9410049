/*
 * Turns a PowerPoint Open XML package into HTML, or into a plain-text preview, for a COM client.
 * Open resolves the path through the base class, and Ready then builds an ooxPowerpoint that reads
 * the main part and parses each slide's shape tree into a tree of PackageItem objects. The
 * rendering methods walk the slides and send every item through DispatchPackageItem, which picks a
 * writer by item Type and recurses into child items. CurrentSlide is set before each slide's items
 * are written, so that WritePicture and WriteText can resolve relationship ids against that
 * slide's part. Open must succeed before either output method produces anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Runtime.InteropServices;
using MSOffice.Html;

namespace MSOffice.PowerPoint2007
{
	/// <summary>
	/// The ProgId and Guid attributes register the class for COM, and the DispId values on the
	/// public methods fix their dispatch ids.
	/// </summary>
	[ProgId("OXF.Ppt")]
	[Guid("89BC513F-EE79-4442-BD3D-0C3582B4604D")]
	[ComSourceInterfaces(typeof(IEventSource))]
	[ComVisible(true)]
	public class OoxPptxDocument : OoxBase, IOox
	{
		//スライドを有するパート
		ooxPowerpoint document;
		/// <summary>
		/// Zero-based index into the loaded slide parts. It is -1 until a rendering pass sets it
		/// for the first slide.
		/// </summary>
		private int currentSlide = -1;

		~OoxPptxDocument()
		{
		}

		int CurrentSlide
		{
			get
			{
				return currentSlide;
			}
			set
			{
				currentSlide = value;
			}
		}

		/// <summary>
		/// The loader is built on _package, which OpenPath filled in. The result of LoadPackage
		/// becomes the result of OpenPackage.
		/// </summary>
		private bool Ready()
		{
			//パッケージを開く (OpenPackage closes it again when opening or loading fails)
			return OpenPackage(delegate
			{
				//PowerPointデータへ
				document = new ooxPowerpoint(ref _package);

				//Packageのロード
				return document.LoadPackage();
			});
		}

		[DispId(2)]
		public bool Open(String path)
		{
			// The && short-circuits, so the package is only loaded after OpenPath has succeeded.
			return OpenPath(path) && Ready();
		}

		[DispId(5)]
		public override void ToMemoryHtml(ref string Storage, ref ulong Length)
		{
			// A null document means Open was never called or it failed, so Storage and Length are
			// left as the caller passed them.
			if (document == null)
			{
				return;
			}
			
			// Parse_Start opens the progress sequence that WriteSlides continues with one
			// Parse_Progress call per slide.
			Parse_Start();

			using (StringWriter stringWriter = new StringWriter())
			{
				CustumHtmlTextWriter htmlWriter = new CustumHtmlTextWriter(stringWriter);
				using (htmlWriter)
				{
					// fileMgr is created once and reused by later calls. WritePicture writes
					// nothing while it is null.
					if (fileMgr == null)
					{
						//ファイル管理
						fileMgr = new FileManager(UrlBase);
					}
					htmlWriter.Title = Path.GetFileName(FilePath);	//ミスリーディングのおそれ
					htmlWriter.Charset = "shift-jis";
					htmlWriter.WriteBeforeBody();
					{
						WriteSlides(ref htmlWriter);
						htmlWriter.WriteAfterBody();
					}
					Storage = stringWriter.ToString();
					// Length is the character count of the string, not a count of encoded bytes.
					Length = (ulong)Storage.Length;
					htmlWriter.Flush();
					htmlWriter.Close();
				}
			}
		}

		private void WriteSlides(ref CustumHtmlTextWriter htmlWriter)
		{
			// The counter goes up before it is used, so CurrentSlide is zero-based while the
			// heading, anchor and progress are one-based; for the second slide CurrentSlide is 1,
			// the heading is "スライド2", the anchor is "sld_2" and Parse_Progress gets (2, count).
			int currSlide = 0;
			foreach (Slide sld in document.Slides)
			{
				//スライドインデックス
				CurrentSlide = currSlide;
				currSlide++;
				Parse_Progress(currSlide, document.Slides.Count);

				//見出しを作る
				string slideName = String.Format("スライド{0}", currSlide);
				string slideAnchor = String.Format("sld_{0}", currSlide);
				// The link joins the source path and the anchor, for example "<FilePath>#sld_3",
				// so each entry in XmlItems points at its slide's heading.
				string href = String.Format("{0}#{1}", FilePath, slideAnchor);

				//アンカーポイントを追加
				XmlItems.Add(new MSOfficeXmlItem(slideName, href));

				htmlWriter.WriteLine(@"<h1><a name=""{0}""><strong>{1}</strong></a></h1>", slideAnchor, slideName);

				htmlWriter.WriteBreak();

				foreach (PackageItem pkgItem in sld.Items)
				{
					DispatchPackageItem(pkgItem, ref htmlWriter);
				}
			}
		}

		[DispId(6)]
		public override void ToMemoryThumbnail(ref string Storage, ref ulong Length)
		{
			if (document == null)
			{
				return;
			}

			using (StringWriter stringWriter = new StringWriter())
			{
				CustumHtmlTextWriter htmlWriter = new CustumHtmlTextWriter(stringWriter);
				using (htmlWriter)
				{
					// Thumbnail mode makes every writer below emit plain text instead of markup.
					// Counted mode keeps WrittenCount up to date for the limit checks.
					htmlWriter.Counted = true;
					htmlWriter.Thumbnail = true;
					WriteSlidesThumbnail(ref htmlWriter);
					Storage = stringWriter.ToString();
					Length = (ulong)Storage.Length;
					htmlWriter.Flush();
					htmlWriter.Close();
				}
			}
		}

		private void WriteSlidesThumbnail(ref CustumHtmlTextWriter htmlWriter)
		{
			int currSlide = 0;
			foreach (Slide sld in document.Slides)
			{
				CurrentSlide = currSlide;
				currSlide++;
				htmlWriter.WriteLine("スライド{0}", currSlide);
				foreach (PackageItem pkgItem in sld.Items)
				{
					DispatchPackageItem(pkgItem, ref htmlWriter);
					// The limit is checked only after a whole item has been written, so the text
					// can run past Thumbnail by up to one item's output.
					if (htmlWriter.WrittenCount > Thumbnail)
					{
						break;
					}
				}
				// This second check ends the outer loop too, so no later slide is started once the
				// limit is passed.
				if (htmlWriter.WrittenCount > Thumbnail)
				{
					break;
				}
			}
		}

		[DispId(10)]
		public bool IsSupportFile(string Ext)
		{
			// The list holds the legacy binary extensions as well as the Open XML ones.
			// IsOldSupportFile checks the three legacy ones on their own.
			string[] supportExt = new string[]{
				"ppt",
				"pot",
				"pps",
				"pptx",
				"pptm",
				"potx",
				"potm",
				"ppsx",
				"ppsm",
			};

			return FindExtension(Ext, supportExt);
		}

		[DispId(12)]
		public bool IsOldSupportFile(string Ext)
		{
			string[] supportExt = new string[]{
				"ppt",
				"pot",
				"pps",
			};

			return FindExtension(Ext, supportExt);
		}

		private void WriteShapeTree(ShapeTree ShpTree, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in ShpTree.Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}
		}

		private void WriteShape(Shape Shp, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in Shp.Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}
		}

		private void WritePicture(Picture Pic, ref CustumHtmlTextWriter htmlWriter)
		{
			//画像ファイルを探す
			if (Pic.Id == String.Empty)
			{
				return;
			}
			// Pic.Id is a relationship id that only means something within the current slide's
			// part, which is why CurrentSlide has to be set first.
			PackagePart CurrentPart  = document.GetSlidePart(CurrentSlide);
			PackageRelationship pkgRel = CurrentPart.GetRelationship(Pic.Id);
			if (pkgRel == null)
			{
				return;
			}
			// The thumbnail is plain text: no picture there.
			if (fileMgr == null || htmlWriter.Thumbnail)
			{
				return;
			}
			Uri PartUri = PackUriHelper.ResolvePartUri(pkgRel.SourceUri, pkgRel.TargetUri);
			if (PartUri == null)
			{
				return;
			}
			// The image part is copied into the work space before its size is known, and the
			// copy's path becomes the img src.
			PackagePart Part = document.GetPackage().GetPart(PartUri);
			//画像をワーク・スペースへコピー (an empty or missing descr falls back to the part's name)
			string savePath = CopyToWorkSpace(Part, Pic.FileName);
			

			//画像が貼り付けられているスライド中のサイズを取得
			int picWidth = 0;
			// A size of 0 means unknown and is later rendered as "30%".
			int picHeight = 0;

			//スライドレイアウト画像のサイズは読みに行かねばならない
			PackageRelationship pkgLayout = CurrentPart.GetRelationshipsByType(@"http://schemas.openxmlformats.org/officeDocument/2006/relationships/slideLayout").FirstOrDefault();
			// The size is read only from the first slideLayout relationship of the slide, by
			// finding the layout placeholder whose ph type and idx match Pic.PicType and
			// Pic.PicIndex.
			if (pkgLayout != null)
			{
				Uri uriLayout = PackUriHelper.ResolvePartUri(pkgLayout.SourceUri, pkgLayout.TargetUri);
				if (uriLayout != null)
				{
					PackagePart LayoutPart = document.GetPackage().GetPart(uriLayout);
					XmlDocument LayoutDoc = new XmlDocument();
					LayoutDoc.XmlResolver = null;
					using (Stream stream = LayoutPart.GetStream(FileMode.Open, FileAccess.Read))
						LayoutDoc.Load(stream);
					XmlNamespaceManager nsMgrLayout = new XmlNamespaceManager(LayoutDoc.NameTable);
					nsMgrLayout.AddNamespace("a", @"http://schemas.openxmlformats.org/drawingml/2006/main");
					nsMgrLayout.AddNamespace("p", @"http://schemas.openxmlformats.org/presentationml/2006/main");
					XmlNode spTreeNode = LayoutDoc.SelectSingleNode("//p:spTree",nsMgrLayout);
					if (spTreeNode == null)
					{
						// When the layout has no shape tree, the method ends here and no img
						// element is written for the picture.
						return;
					}
					foreach (XmlNode node in spTreeNode)
					{
						XmlNode pictureType = node.SelectSingleNode("p:nvSpPr/p:nvPr/p:ph/@type", nsMgrLayout);
						XmlNode pictureId = node.SelectSingleNode("p:nvSpPr/p:nvPr/p:ph/@idx", nsMgrLayout);
						// The loop never breaks, so if several layout shapes match, the last one
						// sets the size. Shapes that lack either the type or the idx attribute are
						// skipped.
						if (pictureType != null && pictureId != null
							&& pictureType.Value == Pic.PicType && pictureId.Value == Pic.PicIndex)
						{
							XmlNode cx = node.SelectSingleNode("p:spPr/a:xfrm/a:ext/@cx", nsMgrLayout);
							XmlNode cy = node.SelectSingleNode("p:spPr/a:xfrm/a:ext/@cy", nsMgrLayout);
							// One pixel at 96 DPI is 914400 / 96 = 9525 EMU; for example cx
							// 9144000 gives 960 px, and integer division drops any remainder.
							// int.Parse throws on text that is not numeric or is outside the Int32
							// range.
							if (cx != null && cy != null)
							{
								//EMU単位からPixelへ変換
								picWidth = int.Parse(cx.Value) / 9525;
								picHeight = int.Parse(cy.Value) / 9525;
							}
						}
					}
				}
			}

			
			htmlWriter.AddAttribute("src", savePath);
			htmlWriter.AddAttribute("width", picWidth != 0 ? picWidth.ToString() : "30%");
			htmlWriter.AddAttribute("height", picHeight != 0 ? picHeight.ToString() : "30%");
			htmlWriter.RenderBeginTag(HtmlTextWriterTag.Img);
			htmlWriter.RenderEndTag();
			htmlWriter.WriteBreak();
		}

		private void WriteGraphicFrame(GraphicFrame grpFrame, ref CustumHtmlTextWriter htmlWriter)
		{
			//グラフィックオブジェクトの取得は一番目に存在するグラフィックオブジェクトのみとしたほうが良いように思う。
			foreach (PackageItem pkgItem in grpFrame.Items)
			{
				// Every child of a graphic frame is cast to Graphic, so an item of any other type
				// throws InvalidCastException.
				WriteGraphic((Graphic)pkgItem, ref htmlWriter);
			}
		}

		private void WriteTextBody(TextBody txBody, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in txBody.Items)
			{
				WriteParagraph((PackageParagraph)pkgItem, ref htmlWriter);
			}
		}

		private void WriteTextBodyInTable(TextBody txBody, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in txBody.Items)
			{
				// Each item of a cell's text body is taken to be a paragraph. WriteParagraph
				// writes nothing for an empty one, so in HTML mode the non-breaking space keeps
				// the cell from being left with no content at all.
				WriteParagraph((PackageParagraph)pkgItem, ref htmlWriter);
				//印刷用ではない場合、パラグラフが0であれば、なんらかの文字を出力したほうが見栄えがよい。
				if (htmlWriter.Thumbnail == false && ((PackageParagraph)pkgItem).Items.Count == 0)
				{
					htmlWriter.Write("&nbsp;");
				}
			}
		}

		private void WriteGraphic(Graphic Grp, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in Grp.Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}
		}

		private void WriteParagraph(PackageParagraph Paragraph, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in Paragraph.Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}

			// A line end is written only after a paragraph that has items: a newline in thumbnail
			// text, a <br> in HTML.
			if (Paragraph.Items.Count > 0)
			{
				if (htmlWriter.Thumbnail)
				{
					htmlWriter.WriteLine();
				}
				else
				{
					htmlWriter.WriteBreak();
				}
			}
		}
  
		private void WriteRun(PackageRun Run, ref CustumHtmlTextWriter htmlWriter)
		{
			foreach (PackageItem pkgItem in Run.Items)
			{
				DispatchPackageItem(pkgItem, ref htmlWriter);
			}
		}

		private void WriteText(PackageText PackText, ref CustumHtmlTextWriter htmlWriter)
		{
			// A null text writes nothing. An empty string still reaches Write.
			if (PackText.Text == null)
			{
				return;
			}
			string str = PackText.Text;
			// DecolateText escapes the text once, before its tags and the anchor tag are added.
			// The link target is attribute-encoded separately.
			if (htmlWriter.Thumbnail == false)
			{
				//装飾
				DecolateText decoText = new DecolateText(str, PackText.CharFormat);
				str = decoText.DecoText;
				//ハイパーリンク
				if (!String.IsNullOrEmpty(PackText.RelId))
				{
					// The hyperlink id is resolved against the current slide's part, just as
					// picture ids are.
					PackagePart CurrentPart = document.GetSlidePart(CurrentSlide);
					PackageRelationship pkgRel = CurrentPart.GetRelationship(PackText.RelId);
					if (pkgRel != null) 
					{
						string target = pkgRel.TargetUri.ToString();
						// A target that IsScriptTarget reports gets no anchor, and the decorated
						// text is written without a link.
						if (!IsScriptTarget(target))
						{
							str = String.Format(@"<a href=""{0}"">{1}</a>", HttpUtility.HtmlAttributeEncode(target), str);
						}
					}
				}
			}
			htmlWriter.Write(str);
		}

		private void WriteTable(PackageTbl Table, ref CustumHtmlTextWriter htmlWriter)
		{
			// Thumbnail output flattens the table with no markup, so cell text runs together,
			// separated only by the newlines that paragraphs add.
			if (htmlWriter.Thumbnail)
			{
				foreach (TblRow Row in Table.Rows)
				{
					foreach (TblCell Cell in Row.Cells)
					{
						foreach (PackageItem pkgItem in Cell.Items)
						{
							WriteTextBodyInTable((TextBody)pkgItem, ref htmlWriter);
						}
					}
				}
			}
			else
			{
				htmlWriter.AddAttribute(@"border", "1");
				htmlWriter.RenderBeginTag("table");
				foreach (TblRow Row in Table.Rows)
				{
					htmlWriter.RenderBeginTag("tr");
					foreach (TblCell Cell in Row.Cells)
					{
						// The width attribute is the cell's Width value written as a plain number.
						htmlWriter.AddAttribute("width", Cell.CellProp.Width.ToString());
						htmlWriter.RenderBeginTag("td");
						foreach (PackageItem pkgItem in Cell.Items)
						{
							WriteTextBodyInTable((TextBody)pkgItem, ref htmlWriter);
						}
						htmlWriter.RenderEndTag();
					}
					htmlWriter.RenderEndTag();
				}
				htmlWriter.RenderEndTag();
			}
		}

		private void WriteSlideData(SlideData slideData, ref CustumHtmlTextWriter htmlWriter)
		{

		}
		private void DispatchPackageItem(PackageItem PackageItem, ref CustumHtmlTextWriter htmlWriter)
		{
			// Slide, Graphic and Paragraph have no case here and are ignored. Graphic and
			// Paragraph items are reached only through WriteGraphicFrame, WriteTextBody and
			// WriteTextBodyInTable, which call their writers directly.
			switch (PackageItem.Type)
			{
				case PackageItem.PptPackageItemType.Run:
					WriteRun((PackageRun)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.Text:
					WriteText((PackageText)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.TextBody:
					WriteTextBody((TextBody)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.Table:
					WriteTable((PackageTbl)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.Shape:
					WriteShape((Shape)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.Picture:
					WritePicture((Picture)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.GraphicFrame:
					WriteGraphicFrame((GraphicFrame)PackageItem, ref htmlWriter);
					break;
				case PackageItem.PptPackageItemType.ShapeTree:
					WriteShapeTree((ShapeTree)PackageItem, ref htmlWriter);
					break;
				default:
					break;
			}
		}

	}

	/// <summary>
	/// Loads the slide list of the package it is given. Slides and SlideParts are filled together,
	/// so index i of each refers to the same slide, and GetSlidePart depends on that.
	/// </summary>
	class ooxPowerpoint
	{
		//パッケージ
		private Package pack;

		//XmlNamespaceManager を宣言
		public XmlNamespaceManager NsMgr;

		//スライドパート
		private SlideData pptSlide = new SlideData();

		//スライド一覧
		public List<Slide> Slides = new List<Slide>();

		//スライドパート一覧
		private List<PackagePart> SlideParts = new List<PackagePart>();

		public ooxPowerpoint(ref Package package)
		{
			pack = package;
		}

		//パッケージオブジェクトを返す
		public Package GetPackage()
		{
			return pack;
		}

		//パッケージの読み込み
		public bool LoadPackage()
		{
			//パッケージのパートを取得
			PackagePart mainPart = null;
			Uri oDocumentUri = null;

			//ドキュメント本体Part
			string strRelType =  @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

			//対象となるパートを取得
			foreach (PackageRelationship rel in pack.GetRelationshipsByType(strRelType))
			{
				// Only the first officeDocument relationship is used. If there is none, mainPart
				// stays null and GetStream throws NullReferenceException.
				oDocumentUri = PackUriHelper.ResolvePartUri(rel.SourceUri, rel.TargetUri);
				mainPart = pack.GetPart(oDocumentUri);
				break;
			}

			//PowerPointのメインパートを読み込む
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities. Every part
			// parsed in this file is loaded the same way.
			doc.XmlResolver = null;
			using (Stream stream = mainPart.GetStream(FileMode.Open, FileAccess.Read))
				doc.Load(stream);

			//名前空間を追加
			XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);

			//プレゼンテーションネーム空間
			String pNsPresentation = @"http://schemas.openxmlformats.org/presentationml/2006/main";
			nsm.AddNamespace("p" , pNsPresentation);

			//現在参照中のスライド番号
			int slideNumber = 0;

			foreach (XmlNode sldNode in doc.SelectNodes("//p:sldId",nsm))
			{
				// The number counts every sldId, including ones whose relationship is missing, so
				// SlideNumber can skip values while the Slides list stays dense.
				slideNumber++;
				foreach (XmlAttribute att in sldNode.Attributes)
				{
					// The match is a literal string comparison on the qualified name, so the
					// prefix must be exactly "r".
					if (att.Name == "r:id")	//基本的にOfficeXMLなのでr:id属性のみ対応する
					{
						//リレーションシップ
						PackageRelationship slideRel = mainPart.GetRelationship(att.Value);
						if (slideRel != null)
						{
							//パートURI解決
							Uri partUri = PackUriHelper.ResolvePartUri(slideRel.SourceUri, slideRel.TargetUri);

							//パート
							PackagePart slidePart = pack.GetPart(partUri);

							Slide sld = new Slide();
							//スライド番号を代入
							sld.SlideNumber = slideNumber;
							// ParseSlide adds at most one item to the slide: its shape tree.
							ParseSlide(slidePart, nsm, ref sld);

							Slides.Add(sld);
							SlideParts.Add(slidePart);
						}
					}
				}
			}

			return true;
		}

		//スライド（パート）を解析
		private void ParseSlide(System.IO.Packaging.PackagePart SlidePart, XmlNamespaceManager nsm, ref Slide sld)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			using (Stream stream = SlidePart.GetStream(FileMode.Open, FileAccess.Read))
				doc.Load(stream);

			//スライドのシェイプツリー
			XmlNode spTreeNode = doc.SelectSingleNode("//p:spTree", nsm);
			if (spTreeNode != null)
			{
				ShapeTree pkgShapeTree = new ShapeTree();
				// A tree whose Build returns false is dropped, and the slide then has no items.
				if (pkgShapeTree.Build(spTreeNode))
				{
					sld.Items.Add(pkgShapeTree);
				}
			}
		}

		//スライドのパートを返す
		public PackagePart GetSlidePart(int index)
		{
			// An index past the end gives null instead of throwing.
			if (SlideParts.Count <= index)
			{
				return null;
			}
			return SlideParts[index];
		}

		//パッケージ（ファイル）を閉じる
		public void PackageClose()
		{
			// This closes the same Package object that the constructor received.
			pack.Close();
		}
	}

	//PowerPointパッケージアイテム
	class PackageItem
	{
		//PowerPointパッケージアイテムを表す列挙型
		public enum PptPackageItemType : int
		{
			/// <summary>
			/// These values select the writer in DispatchPackageItem.
			/// </summary>
			Slide = 1,
			ShapeTree = 2,
			Shape = 3,
			GraphicFrame = 4,
			Graphic = 5,
			Picture = 6,
			TextBody = 7,
			Paragraph = 8,
			Run = 9,
			Text = 10,
			Table = 11,
		};

		private PptPackageItemType type;

		//パッケージアイテムのタイプを表す列挙値
		public PptPackageItemType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
	}

	//スライドパートを表す
	class SlideData : PackageItem
	{
		public List<PackageItem> Items = new List<PackageItem>();

		public SlideData()
		{
			Type = PackageItem.PptPackageItemType.Slide;
		}

		//スライドパートをビルド
		public bool Build(XmlNode SlideDataNode)
		{
			// Only p:spTree children produce items. The other branches recognise an element name
			// and do nothing, and the method returns true in every case.
			foreach (XmlNode node in SlideDataNode.ChildNodes)
			{
				if (node.Name == @"p:bg")
				{

					//背景
				}
				else if (node.Name == @"p:spTree")
				{
					ShapeTree pkgShapeTree = new ShapeTree();

					if (pkgShapeTree.Build(node))
					{
						Items.Add(pkgShapeTree);
					}
				}
				else if (node.Name == @"p:custDataLst")
				{

					//独自定義テキスト文字列データのリストを表す
				}
				else if (node.Name == @"p:controls")
				{

					//OLEオブジェクトとフォームコントロールなどのリスト
				}
				else if (node.Name == "p:extLst")
				{
					//パッケージアイテムに共通の追加コンテンツ

				}
			}


			return true;
		}
		
	}

}
