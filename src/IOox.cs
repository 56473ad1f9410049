/*
 * COM interface for converting an Office file to HTML, a thumbnail or index XML, either as files
 * or into strings passed by reference. Fixed DispIds keep the member numbering stable for
 * late-bound callers.
 */
using System;
using System.Runtime.InteropServices;

namespace MSOffice
{
    /// <summary>
    /// Office ファイル変換の機能を提供するインターフェイスです。
    /// </summary>
    [ComVisible(true)]
    [Guid("33218F59-7170-4569-8FFE-0C29D1FD26D4")]
    public interface IOox
    {
        /// <summary>
        /// 指定されたファイルを変換します。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        [DispId(1)]
        void ToHtml(String filePath);

        /// <summary>
        /// Returns a bool where the conversion methods return nothing.
        /// </summary>
        [DispId(2)]
        bool Open(String filePath);

        [DispId(3)]
        void Close();

	    [DispId(4)]
        void ToThumbnail(String filePath);
	    /// <summary>
	    /// The ToMemory methods hand their output back through the Storage and Length references,
	    /// not through a return value.
	    /// </summary>
	    [DispId(5)]
        void ToMemoryHtml(ref String Storage, ref UInt64 Length);
	    [DispId(6)]
        void ToMemoryThumbnail(ref String Storage, ref UInt64 Length);
        [DispId(7)]
        void ToMemoryIndexXml(ref String Storage, String UrlBase);
        [DispId(8)]
        void SetUrlBase(String urlBase);

	    [DispId(9)]
        void Cleanup();
        /// <summary>
        /// Takes a file extension, not a path.
        /// </summary>
        [DispId(10)]
        bool IsSupportFile(String Ext);
        [DispId(11)]
        void SetOfcFolderPath(String OfcDirPath);
        [DispId(12)]
        bool IsOldSupportFile(String Ext);
    }
}
