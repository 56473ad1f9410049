/*
 * Marks the item as a Drawing package item and keeps the value of the element's r:id attribute. It
 * does no other parsing of the drawing node.
 */
using System;
using System.Xml;

namespace MSOffice.Excel2007
{
    /// <summary>
    /// ファイル内の画像データを保持
    /// </summary>
    class DrawingItem : PackageItem
    {
        private string relId;       //!< Drawingタグが参照するID
        public string RelId
        {
            set { relId = value; }
            get { return relId; }
        }

        public DrawingItem()
        {
            Type = ExlPackageItemType.Drawing;
        }

        /// <summary>
        /// Drawing要素をもとにイメージを組み立てる
        /// </summary>
        /// <param name="DrwItemNode">Drawing要素のノード</param>
        /// <returns>解析成功：true 解析失敗：false</returns>
        public bool Build(XmlNode DrwItemNode)
        {
            // If several attributes match, the last one wins. With none, RelId stays null.
            foreach (XmlAttribute att in DrwItemNode.Attributes)
            {
                if(att.Name == "r:id")
                {
                    RelId = att.Value;
                }
            }
                    
            // Returns true whether or not an r:id attribute was found.
            return true;
        }
    }
}
