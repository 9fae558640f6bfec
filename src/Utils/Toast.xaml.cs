/*
 * Shows a message through one shared ToasterErrorMessage window, then centres that window over the
 * work area when the main window is maximized, or over the main window's bounds otherwise.
 */
using System;
using System.Windows;

namespace WinOfflineReader.Utils
{
	public static class Toast
	{
        /// <summary>
        /// Created when Toast is first used; a WPF window belongs to the thread that creates it, so
        /// Show must run on the UI thread.
        /// </summary>
        public static ToasterErrorMessage erroNotifications = new ToasterErrorMessage();
		/// <summary>
		/// 根据当前活跃的窗口显示错误或异常信息
		/// </summary>
		/// <param name="Messge"></param>
		public static void Show(string Messge)
		{
            erroNotifications.AddNotification(new Notification
            {
                ImageUrl = "pack://application:,,,/Resources/notification-icon.png",
                Message = Messge
            });


            // Positioning failures, such as a null MainWindow, are swallowed; the message still
            // shows, at the window's last position.
            try
            {
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    // With a 1920 by 1040 work area and a 400 by 200 toast, Top is 420 and Left is
                    // 760.
                    erroNotifications.Top = (SystemParameters.WorkArea.Height - erroNotifications.Height) / 2;
                    erroNotifications.Left = (SystemParameters.WorkArea.Width - erroNotifications.Width) / 2;


                }
                else
                {
                    erroNotifications.Top = Application.Current.MainWindow.Top + (Application.Current.MainWindow.ActualHeight - erroNotifications.Height) / 2;
                    erroNotifications.Left = Application.Current.MainWindow.Left + (Application.Current.MainWindow.ActualWidth - erroNotifications.Width) / 2;
                }
            }
            catch (Exception ex)
            {

                
            }
           

            

        }

	

	}
}
