/*
 * WPF converter that reads the visibility of the first two elements of a bound UIElementCollection
 * and returns a prompt mentioning Play for index 0 and Replay for index 1, depending on which are
 * visible. Null gives an empty string, and ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WinOfflineReader.Utils
{
    public class TextContinueVisibilty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
                UIElementCollection button_panel = (UIElementCollection)value;
            

                // Only Visible and Collapsed are matched: Visible paired with Hidden falls through
                // to the final branch and returns an empty string. A collection with fewer than
                // two children throws.
                if (button_panel[0].Visibility == Visibility.Visible && button_panel[1].Visibility == Visibility.Visible)
                {
                    return "Click or tap Play or Replay to continue.";
                }
                else if (button_panel[0].Visibility == Visibility.Visible && button_panel[1].Visibility == Visibility.Collapsed)
                {
                    return "Click or tap Play to continue.";
                }
                else if (button_panel[0].Visibility == Visibility.Collapsed && button_panel[1].Visibility == Visibility.Visible)
                {
                    return "Click or tap Replay to continue.";
                }
                else
                {
                    return "";
                }
            

       
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
