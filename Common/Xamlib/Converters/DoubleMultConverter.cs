/*
 * Value converter that multiplies a numeric binding value by a factor given as the converter
 * parameter string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters
{
    /// <summary>
    /// multiplies a double with parameter
    /// usage:
    /// 1] <Converter:DoubleMultConverter x:Key="DoubleMultConverter" />
    /// 2] <box-view HeightRequest="{Binding ., Converter={StaticResource DoubleMultConverter}, ConverterParameter=0.5}" WidthRequest="{Binding ., Converter={StaticResource DoubleMultConverter}, ConverterParameter=0.5}">
    /// </summary>
    public class DoubleMultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A decimal is turned into a double first, so both types take the same path; any other
            // type, such as int, gives null.
            if (value is decimal dec)
            {
                value = decimal.ToDouble(dec);
            }
            if (value is double dbl)
            {
                // Parsing uses the invariant culture and allows only a decimal point, so "0.5"
                // turns 120 into 60. Strings like "-2", "1e3" or "0,5" fail to parse, and the
                // value comes back unmultiplied.
                if (parameter is string factorText && factorText.Length > 0 && double.TryParse(
                    factorText,
                    NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture,
                    out var factor))
                {
                    return dbl * factor;
                }
                else
                {
                    // When the input was a decimal, this returns the converted double rather than
                    // the original decimal.
                    return value;
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter, since converting back throws.
            throw new NotImplementedException();
        }
    }
}
