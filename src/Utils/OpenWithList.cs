/*
 * Reduces each given path to its file name and keeps the names in List in input order, duplicates
 * included.
 */
using System.Collections.Generic;
using System.IO;

namespace WinOfflineReader.Utils
{
	public class OpenWithList
	{
		public readonly string[] List;

		public OpenWithList(string[] openWithPaths)
		{
			List<string> fileNames = new List<string>();
			foreach (string path in openWithPaths)
			{
				FileInfo fileInfo = new FileInfo(path);
				fileNames.Add(fileInfo.Name);
			}
			List = fileNames.ToArray();
		}
	}
}
