using System;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace MSOffice
{
	// ofc.exe‚ğŽg‚Á‚Ä
	// Word,Excel,PowerPoint ŒQ‚ğ¬—ûŒ`Ž®‚É•ÏŠ·‚·‚éŽ–‚ªoŽè‚é
	public class OfcManager
	{
		string ofcDirPath = String.Empty;
		string ofcAppName = "ofc.exe";
		string ofcIniName = "ofc.ini";
		string ofcFilesName = "ofc_inFiles";
		string ofcLogsName = "ofc_Logs";
		string ofcConvName = "Converted";

		string ofcAppPath = String.Empty;
		string ofcIniPath = String.Empty;
		string ofcFilesPath = String.Empty;
		string ofcLogsPath = String.Empty;
		string ofcDestPathTemplate = String.Empty;
		string ofcSourcePathTemplate = String.Empty;
		string targetFilePath = String.Empty;
		string workerDir = String.Empty;

		/// <summary>
		/// The work folder starts at the system temp path; SetWorkDirectory later moves it and the
		/// paths built from it.
		/// </summary>
		public OfcManager(string ofcDir)
		{
			// ‹‰‚Ì”_BTemp
			workerDir = Path.GetTempPath();
			ofcDirPath = ofcDir;
			ofcAppPath = Path.Combine(ofcDirPath, ofcAppName);
			ofcIniPath = Path.Combine(ofcDirPath, ofcIniName);
			ofcFilesPath = Path.Combine(workerDir, ofcFilesName);
			ofcLogsPath = Path.Combine(workerDir, ofcLogsName);
			ofcDestPathTemplate = Path.Combine(ofcFilesPath, ofcConvName);
		}

		/// <summary>
		/// ofc.exe‚ğŠm”F
		/// </summary>
		/// <returns></returns>
		public bool ExistOfc()
		{
			return File.Exists(ofcAppPath);
		}

		/// <summary>
		/// Cleanup
		/// </summary>
		public void DeleteWorkSpace()
		{
			Cleanup(ofcFilesPath);
			Cleanup(ofcLogsPath);
		}
		/// <summary>
		/// íœ
		/// </summary>
		/// <param name="DeletePath"></param>
		void Cleanup(string DeletePath)
		{
			if (Directory.Exists(DeletePath))
			{
				Directory.Delete(DeletePath, true);
			}
		}

		public void SetWorkDirectory(string newDir)
		{
			if (Directory.Exists(newDir))
			{
				workerDir = newDir;
				ofcFilesPath = Path.Combine(workerDir, ofcFilesName);
				ofcLogsPath = Path.Combine(workerDir, ofcLogsName);
				ofcDestPathTemplate = Path.Combine(ofcFilesPath, ofcConvName);
			}
		}

		/// <summary>
		/// ofc.ini‚Ìì¬
		/// </summary>
		string MakeSourcePathTemplate(int n)
		{
			string tmpl = String.Empty;
			for(int i = n; i > 0; i--)
			{
				tmpl += "*\\";
			}
			return tmpl;
		}
		public bool CreateOfcIni()
		{
			// The source template needs one wildcard per part of the destination path, so
			// converted files land in one flat folder.
			int n = ofcDestPathTemplate.Split('\\').Length;
			ofcSourcePathTemplate = MakeSourcePathTemplate(n);

			bool status = true;

			try
			{
				// Code page 932 (Shift-JIS) is used, so paths must be representable in it.
				// Rewrites the ini in the tool folder on every call.
				using (StreamWriter sw = new StreamWriter(ofcIniPath, false, System.Text.Encoding.GetEncoding(932)))
				{
					sw.WriteLine("[Run]");
					sw.WriteLine("LogDestinationPath={0}", ofcLogsPath);
					// The TimeOut value is handed to the converter as-is; its unit is set by the
					// tool.
					sw.WriteLine("TimeOut=300");
					sw.WriteLine("[FoldersToConvert]");
					sw.WriteLine("fldr={0}", ofcFilesPath);
					sw.WriteLine("[ConversionInfo]");
					sw.WriteLine("SourcePathTemplate={0}", ofcSourcePathTemplate);
					sw.WriteLine("DestinationPathTemplate={0}", ofcDestPathTemplate);
				}
			}
			catch
			{
				status = false;
			}
			return status;
		}

		public void ErrorReport(string firstLine, string secondLine)
		{
			// Overwrites the converter ini with the two lines, replacing the settings file.
			using (StreamWriter sw = new StreamWriter(ofcIniPath, false, System.Text.Encoding.GetEncoding(932)))
			{
				sw.WriteLine(firstLine);
				sw.WriteLine(secondLine);
			}
		}

		/// <summary>
		/// ƒtƒHƒ‹ƒ_‚Ìì¬
		/// </summary>
		/// <param name="DirPath"></param>
		/// <returns></returns>
		bool CreateDirectory(string DirPath)
		{
			if (!Directory.Exists(DirPath))
			{
				if (Directory.CreateDirectory(DirPath) == null)
				{
					return false;
				}
			}
			return true;
		}

		public bool FileConvert(string convFilePath)
		{
			if (!ExistOfc()) return false;
			if (!this.IsSupportFile(convFilePath)) return false;
			// The ini is written before the work folders exist; the converter reads it only when
			// started below.
			if (!CreateOfcIni() || !File.Exists(ofcIniPath)) return false;

			if (!CreateDirectory(ofcLogsPath) || !CreateDirectory(ofcFilesPath) || !CreateDirectory(ofcDestPathTemplate))
				return false;

			// ’Ç‰Á
			string inFile = Path.Combine(ofcFilesPath, Path.GetFileName(convFilePath));

			try
			{
				// Overwrites a same-named file already in the input folder; clearing attributes
				// lets a read-only source be deleted later.
				File.Copy(convFilePath, inFile, true);
				File.SetAttributes(inFile, FileAttributes.Normal);
			}
			catch
			{
				return false;
			}

			using (Process process = new Process())
			{
				lock (process)
				{
					try
					{
						process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						process.StartInfo.FileName = ofcAppPath;
						process.StartInfo.WorkingDirectory = ofcDirPath;
						if (process.Start())
						{
							// Waits at most 60 s; on timeout the method returns false and leaves the
							// input file in place.
							if (!process.WaitForExit((int)(60 * 1000))) return false;
						}
					}
					catch
					{
						return false;
					}
				}
			}

			// Set only when the converter finished in time or failed to start without an exception.
			targetFilePath = convFilePath;

			if (File.Exists(inFile))
				File.Delete(inFile);

			return true;
		}

		/// <summary>
		/// OfcManager‚ªƒTƒ|[ƒg‚·‚é‚©‚Ç‚¤‚©
		/// </summary>
		/// <param name="FilePath">The file path.</param>
		/// <returns>‚µ‚½‚Ü‚¤‚È‚çtrue</returns>
		public bool IsSupportFile(string FilePath)
		{
			string ext = Path.GetExtension(FilePath).ToLower();

			// Lower-cased first, so ".DOC" is taken as well.
			return ext.CompareTo(".doc") == 0 ||
					ext.CompareTo(".xls") == 0 ||
					ext.CompareTo(".xlt") == 0 ||
					ext.CompareTo(".xla") == 0 ||
					ext.CompareTo(".ppt") == 0 ||
					ext.CompareTo(".pot") == 0 ||
					ext.CompareTo(".pps") == 0;
		}

		/// <summary>
		/// ƒIƒŠƒWƒiƒ‹.docƒtƒ@ƒCƒ‹‚ğƒI[ˆÊ’u‚É‚Ä•¶ŒÉŒn‚ÌŽ–‚ÉŽg‚¤
		/// </summary>
		/// <returns></returns>
		public string GetConvertedFilePath(string target)
		{
			string ret = String.Empty;
			// •¶ŒÉŒn‚Ì”Ä‚¢Stringb
			string name = Path.GetFileNameWithoutExtension(target);

			// –{–³‚¯‚êš’´‹}
			if (!Directory.Exists(ofcDestPathTemplate)) return String.Empty;

			string[] convPath = Directory.GetFiles(ofcDestPathTemplate);

			foreach (string path in convPath)
			{
				// Substring match on the file name; with several matches the last listed wins, and
				// a short name can match an unrelated file.
				if (Path.GetFileName(path).IndexOf(name) >= 0) ret = path;
			}

			// Empty when nothing matched or the output folder is missing.
			return ret;
		}
	}
}
