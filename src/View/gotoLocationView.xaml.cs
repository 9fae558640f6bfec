/*
 * Dialog that asks for a page number and stores it in the model for the caller. Go checks the text
 * against PageCount and raises goToLocationEvent so a subscriber can read the stored page, while
 * Cancel stores -1. Enter in the text box acts like Go.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using System.Text.RegularExpressions;

namespace WinOfflineReader.View
{
    public partial class gotoLocationView : Window
    {
        public delegate void goToLocation();
        public event goToLocation goToLocationEvent;
        /// <summary>
        /// Zero means the page count is unknown, and any number is then accepted.
        /// </summary>
        public int PageCount = 0;
        public BSBookThumbItemView selectedThumbItem ;
        public BSBookListItemView selectedListItem;
        public gotoLocationView()
        {
            
            InitializeComponent();
        }

        private void go_Click(object sender, RoutedEventArgs e)
        {
            // Empty or non-digit text leaves the dialog open with nothing stored.
            if (pageNo.Text != "")
            {
                Regex regex = new Regex(@"^[0-9]+$");
                if (regex.IsMatch(pageNo.Text))
                {
                    // With PageCount 120, "45" stores 45 and raises the event, while "200" shows a
                    // page-not-found toast; either way the dialog closes.
                    if (PageCount >= Convert.ToInt32(pageNo.Text) || PageCount == 0)
                    {
                        OfflineModel.Instance.gotoPage = Convert.ToInt32(pageNo.Text);

                        goToLocationEvent();
                    }
                    else
                        Toast.Show(Properties.Resources.Page_not_found);
                    Close();
                }
            }

        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // The value -1 tells readers of gotoPage that no page was chosen.
            OfflineModel.Instance.gotoPage = -1;
            Close();
        }

        private void pageNo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter runs the same checks as the Go button; the null arguments are
                // unused by go_Click.
                go_Click(null, null);
            }
        }

        
    }
}
