/*
 * WPF converter returning the absolute difference between the bound number and 420, so 1000 gives
 * 580 and 300 gives 120; null gives NaN, and ConvertBack passes values back unchanged.
 */
using System;
using System.Windows.Data;

namespace WinOfflineReader.Utils
{
    public class SliderWidthConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return Double.NaN;
            // The conversion sits outside the try, so a non-numeric value throws to the binding.
            Double dValue = System.Convert.ToDouble(value);
            try
            {
                bool lValue = true;
                if (lValue)
                {
                    return Math.Abs(dValue - 420);

                }
            }
            catch
            {
                return dValue - 370;
            }

            return Math.Abs(dValue - 370);


        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
