/*
 * Wraps a trimmed file path; IsValid checks on every read whether a file exists there.
 */
using System.IO;

namespace WinOfflineReader.Utils
{
	public class ExecApplication
	{
		public readonly string Path;

		public ExecApplication(string appPath)
		{
			Path = appPath.Trim();
		}

		public bool IsValid
		{
			get
			{
				FileInfo fileInfo = new FileInfo(Path);
				if (fileInfo.Exists)
				{
					return true;
				}
				return false;
			}
		}
	}
}
