/*
 * Wraps a trimmed icon path; IsValid holds only when the file exists and its extension is exactly
 * the lowercase .ico.
 */
using System.IO;

namespace WinOfflineReader.Utils
{
	public class ProgramIcon
	{
		public readonly string IconPath;

		public ProgramIcon(string iconPath)
		{
			IconPath = iconPath.Trim();
		}

		public bool IsValid
		{
			get
			{
				FileInfo fileInfo = new FileInfo(IconPath);
				if (fileInfo.Exists && fileInfo.Extension == ".ico")
				{
					return true;
				}
				return false;
			}
		}
	}
}
