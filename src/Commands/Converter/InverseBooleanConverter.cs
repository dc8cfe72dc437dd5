/*
 * One-way WPF value converter that negates a boolean. Convert throws InvalidOperationException
 * unless the binding target type is bool, then returns the negation of the cast value. ConvertBack
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace torneTec.SetupGen.MasterSetup.Commands.Converter
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
