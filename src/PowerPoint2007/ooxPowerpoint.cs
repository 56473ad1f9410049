/*
 * Loads a presentation package into ordered Slide objects. LoadPackage follows the package's first
 * officeDocument relationship to the presentation part, reads each p:sldId entry, resolves its
 * r:id to a slide part and parses that part's first p:spTree into a ShapeTree. Each resolved slide
 * adds one entry to Slides and one to SlideParts in the same step, so index i in one list matches
 * index i in the other. GetSlidePart relies on this match when the renderer looks up
 * relationships.
 */
using System;
using System.Xml;
using System.IO;
using System.IO.Packaging;
using UsefulClasses;

namespace MSOffice.PowerPoint2007
{
	using System.Collections.Generic;
	
	class ooxPowerpoint
	{
		private Package pack;
		public XmlNamespaceManager NsMgr;
		private SlideData pptSlide = new SlideData();
		public List<Slide> Slides = new List<Slide>();
		
		private List<PackagePart> SlideParts = new List<PackagePart>();
		
		public ooxPowerpoint(ref Package package)
		{
			pack = package;
		}
		
		public Package GetPackage()
		{
			return pack;
		}
		
		public bool LoadPackage()
		{
			PackagePart officeDocument = null;
			PackagePart slidePackagePart = null;
			
			Uri partUri = null;
			
			string packageRelationType = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
			// Only the first officeDocument relationship is used. Without one, officeDocument
			// stays null and the stream call below throws, which Ready reports as false.
			foreach (PackageRelationship relationship in pack.GetRelationshipsByType(packageRelationType))
			{
				partUri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
				officeDocument = pack.GetPart(partUri);
				break;
			}
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			using (Stream stream = officeDocument.GetStream(FileMode.Open, FileAccess.Read))
				xmlDoc.Load(stream);
			
			XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
			string xmlnsSlides = @"http://schemas.openxmlformats.org/presentationml/2006/main";
			xmlNsMgr.AddNamespace("p", xmlnsSlides);
			// Slide Id リストを取得する
			XmlNodeList slideIdList = xmlDoc.SelectNodes(@"//p:sldId", xmlNsMgr);
			
			int slideNumber = 0;
			foreach (XmlNode slideIdNode in slideIdList)
			{
				// slideNumber counts every sldId node, so slide numbers stay in presentation order
				// even when a relationship is missing.
				slideNumber++;
				foreach (XmlAttribute attr in slideIdNode.Attributes)
				{
					if (attr.Name == "r:id")
					{
						PackageRelationship rel = officeDocument.GetRelationship(attr.Value);
						if (rel != null)
						{
							Uri slideUri = PackUriHelper.ResolvePartUri(rel.SourceUri, rel.TargetUri);
							slidePackagePart = pack.GetPart(slideUri);
							Slide s = new Slide();
							s.SlideNumber = slideNumber;
							// The same namespace manager, with its p prefix, is reused to query
							// the slide XML.
							ParseSlide(slidePackagePart, xmlNsMgr, ref s);
							Slides.Add(s);
							SlideParts.Add(slidePackagePart);
						}
					}
				}
			}
			
			return true;
		}
		
		private void ParseSlide(PackagePart SlidePart, XmlNamespaceManager nsm, ref Slide sld)
		{
			XmlDocument SlideDataDoc = new XmlDocument();
			SlideDataDoc.XmlResolver = null;
			using (Stream stream = SlidePart.GetStream(FileMode.Open, FileAccess.Read))
				SlideDataDoc.Load(stream);
			
			// Only the first spTree in the slide is parsed; a slide without one gets no items, so
			// no shapes are rendered for it.
			XmlNode SlideDataNode = SlideDataDoc.SelectSingleNode("//p:spTree", nsm);
			if (SlideDataNode != null)
			{
				ShapeTree shpTree = new ShapeTree();
				if (shpTree.Build(SlideDataNode))
				{
					sld.Items.Add(shpTree);
				}
			}
		}
		
		public PackagePart GetSlidePart(int index)
		{
			// Returns null for an index at or past the end of the list.
			if (SlideParts.Count <= index) return null;
			return SlideParts[index];
		}
		
		public void PackageClose()
		{
			pack.Close();
		}
	}
}
