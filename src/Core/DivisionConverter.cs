using System;
using System.Globalization;
using System.Windows.Data;

namespace melleVan.Core
{
    /// <summary>
    /// Devides the value ba the parameter
    /// </summary>
    public class DivisionConverter : IValueConverter
    {
        /// <summary>
        /// dived value by parameter
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="parameter">What to divide by</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is missing or not a whole number makes int.Parse throw; a zero
            // divisor passes the value through unchanged rather than dividing.
            int parameterValue = int.Parse(parameter as string);
            if (parameterValue == 0)
                return value;
            // The cast expects a boxed double; an int or other numeric type boxed in value throws
            // here.
            Double dValue = (Double)value;
            // Example: value 300.0 with parameter "4" gives 75.0.
            return dValue / parameterValue;
        }

        /// <summary>
        /// not used
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one way only, so bindings using this converter must not write back.
            throw new NotSupportedException();
        }
    }
}
