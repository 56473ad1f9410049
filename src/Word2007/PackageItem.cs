using System;

namespace MSOffice.Word2007
{
    /// <summary>
    /// ファイルに存在する要素（タグにより分離）
    /// </summary>
    class PackageItem
    {
        /// <summary>
        /// 要素タグIDによる要素の分類
        /// </summary>
        public enum DocPackageItemType
        {
            Paragraph = 1,      //! 段落
            Table,              //! 表（セル結合含む）
            Run,                //! 段落内の修飾モデル
            Hyperlink,          //! リンク
            Image,              //! 画像（ここでは考えない）
            Text,               //! テキスト（ドキュメント直下にあるもの）
            Ruby,               //! ルビ（ここでは考えない）
            Bookmark,           //! 栞
            NumberingList,      //! 箇条書き
            Header,             //! ヘッダー
            Footer,             //! フッター
            Picture,            //! 画像
            SmartArt,           //! SmartArt
            EmbeddingObject,    //! OLE オブジェクト
        }

        /// <summary>
        /// It starts as 0 until a caller sets it, which is none of the named kinds.
        /// </summary>
        private DocPackageItemType type;
        public DocPackageItemType Type 
        {
            get { return type; }
            set { type = value; }
        }
    }
}
