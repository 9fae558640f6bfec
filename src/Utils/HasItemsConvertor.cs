/*
 * WPF value converter that turns a value into a number: null or anything true gives 0.5 and false
 * gives 0, while ConvertBack hands its input back unchanged.
 */
using System;
using System.Windows.Data;


namespace WinOfflineReader.Utils
{
    public class HasItemsConvertor: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return 0.5;
            }
            //its not null, so get boolean value
            Boolean hasChildren = System.Convert.ToBoolean(value);
            if (hasChildren)
                return 0.5;
            else
                return 0;
       
                
         }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
