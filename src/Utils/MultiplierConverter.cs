/*
 * Binding converter that multiplies a double source value by the number given as the converter
 * parameter; null gives 0, and ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace WinOfflineReader.Utils
{
    public class MultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0;
            else
            {
                // The unboxing cast needs a boxed double, so an int source throws
                // InvalidCastException; a value of 200 with parameter "0.5" returns 100.
                double reuslt = (double)value;
                double secondValue = double.Parse(parameter.ToString());
                return (reuslt * secondValue);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    } 
}
