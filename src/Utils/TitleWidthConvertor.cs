/*
 * Converter that caps titles at 48 characters: a title longer than 44 keeps its first 44
 * characters plus four dots, so a 60-character title becomes 44 characters and "...."; null
 * becomes empty, and ConvertBack returns values unchanged.
 */
using System;
using System.Windows.Data;

namespace WinOfflineReader.Utils
{
    public class TitleWidthConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return "";

            var title = value.ToString();

            if(title.Length > 44)
            {
                title = title.Insert(44, ".......");
                title = title.Substring(0, 48);
            }


            return title;


        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
