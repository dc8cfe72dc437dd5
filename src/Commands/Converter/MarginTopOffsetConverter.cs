/*
 * Turns a bound number into a Thickness whose top is the value minus the offset given as converter
 * parameter, with zero left and right and a bottom of 10. For example, value 50 with parameter 20
 * gives (0, 30, 0, 10).
 */
using System;
using System.Windows.Data;

namespace torneTec.SetupGen.MasterSetup.Commands.Converter
{
    public class MarginTopOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var offset = System.Convert.ToDouble(parameter);
            var result = System.Convert.ToDouble(value) - offset;

            return new System.Windows.Thickness(0, result, 0, 10);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
