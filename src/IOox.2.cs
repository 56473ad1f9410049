/*
 * Declares a COM-visible interface whose Guid fixes its identity and whose DispId values 1 through
 * 12 fix each method's late-bound dispatch number, plus two COM-visible callback delegates for
 * progress counts and parse start.
 */
using System;
using System.Runtime.InteropServices;

namespace MSOffice
{
	[Guid("33218F59-7170-4569-8FFE-0C29D1FD26D4"), ComVisible(true)]
	public interface IOox
	{
		[DispId(1)]
		void ToHtml(string filePath);
		[DispId(2)]
		bool Open(string filePath);
		[DispId(3)]
		void Close();
		[DispId(4)]
		void ToThumbnail(string filePath);
		/// <summary>
		/// Storage and Length are passed by reference, so the implementation can hand results back
		/// to the caller through them.
		/// </summary>
		[DispId(5)]
		void ToMemoryHtml(ref string Storage, ref UInt64 Length);
		[DispId(6)]
		void ToMemoryThumbnail(ref string Storage, ref UInt64 Length);
		[DispId(7)]
		void ToMemoryIndexXml(ref string Storage, string UrlBase);
		[DispId(8)]
		void SetUrlBase(string urlBase);
		[DispId(9)]
		void Cleanup();
		[DispId(10)]
		bool IsSupportFile( string Ext );
		[DispId(11)]
		void SetOfcFolderPath( string OfcDirPath );
		[DispId(12)]
		bool IsOldSupportFile( string Ext );
	}

	[ComVisible(true)]
	public delegate void NotifyProgressDelegate(int current, int max);
	
	[ComVisible(true)]
	public delegate void ParseStartDelegate();
}
