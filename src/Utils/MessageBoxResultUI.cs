/*
 * A yes/no result, with NO as 0 and YES as 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WinOfflineReader.Utils;


namespace WinOfflineReader.Utils
{
	public enum MessageBoxResultUI
	{
		NO = 0,
		YES = 1
	};
}
