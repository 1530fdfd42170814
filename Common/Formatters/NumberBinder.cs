/*
 * Binding converter for numeric text entry: values go to the view unchanged, while text coming
 * back gets '.' as decimal separator, loses trailing fractional zeros and is returned as a string,
 * or as null when there is nothing to read.
 */
using System.Globalization;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Formatters;
public class NumberBinder : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) => value;
    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        // Throws InvalidCastException if the value is not a string; null passes the cast and
        // yields null.
        var stringValue = (string)value;
        if (string.IsNullOrEmpty(stringValue))
            return null;
        // Example with a ',' separator: "12,50" becomes "12.50", then "12.5"; "12,00" trims to
        // "12." and returns "12".
        var decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
        if (decimalSeparator != ".")
            stringValue = stringValue.Replace(decimalSeparator, ".");

        if (string.IsNullOrEmpty(stringValue) || stringValue == "." || stringValue == "-")
            return null;

        // Zeros are trimmed only after a '.', so "100" keeps its zeros.
        if (stringValue.Contains('.'))
        {
            stringValue = stringValue.TrimEnd('0');
            if (stringValue.EndsWith('.'))
                return stringValue[0..^1];
        }
        return stringValue;
    }
}
