/*
 * A window whose constructor loads its XAML, then shows progressRing and sets it active.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace WinOfflineReader.View
{
	public partial class tempView : Window
	{
		public tempView()
		{
			this.InitializeComponent();
			progressRing.Visibility = Visibility.Visible;
			progressRing.IsActive = true;
		}
	}
}
