using System;
using System.Windows.Data;

namespace torneTec.SetupGen.MasterSetup.Commands.Converter
{
    public class PercentageConverter
       : IValueConverter
    {
        /// <summary>
        /// Calculates the progressbar percentage.
        /// Lhs is the object which value is used to calculate the percentage. Rhs is the parameter used for the percentage calculation.
        /// </summary>
        /// <param name="value">The number for which the percentage needs to be computed (lhs)</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">The number to compute the percentage (rhs)</param>
        /// <param name="culture"></param>
        /// <returns>The percentage value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is parsed with the binding culture, the value with the current thread
            // culture. A parameter string such as "0.5" may parse differently on a comma-decimal
            // system.
            double rhs = System.Convert.ToDouble(parameter, culture);
            double lhs = System.Convert.ToDouble(value);
            // A product, not a quotient. E.g. value 0.4, parameter 300 gives 120; value 0.25,
            // parameter 100 gives 25.
            return lhs * rhs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
