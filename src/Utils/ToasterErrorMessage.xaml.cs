/*
 * Notification window bound to a Notifications list. AddNotification removes the first entry, if
 * any, before adding, so a list filled only through it holds one visible message; it then shows
 * the window.
 */
using System.Windows;

namespace WinOfflineReader.Utils
{
	/// <summary>
	/// 错误信息弹出框
	/// </summary>
	public partial class ToasterErrorMessage : Window
	{
		/// <summary>
		/// 错误集合
		/// </summary>
		public Notifications Notifications = new Notifications();

		public ToasterErrorMessage()
		{
			InitializeComponent();

			NotificationsControl.DataContext = Notifications;
		}

		/// <summary>
		/// 添加提示
		/// </summary>
		/// <param name="notification"></param>
		public void AddNotification(Notification notification)
		{
			if(Notifications.Count > 0)
			{
				Notifications.RemoveAt(0);
			}
			Notifications.Add(notification);
			this.Show();
		
		}
	}
}
