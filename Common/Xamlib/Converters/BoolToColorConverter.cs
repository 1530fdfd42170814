/*
 * Converts a bool into one of two colors named in a "true|false" converter parameter. Without a
 * parameter, true gives red and false gives Color.Default. Each name is either parsed as a color
 * string or, when it has the "sr:" prefix, looked up in the application resources.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters
{
    /// <summary>
    /// convert a bool value to the appropriate color (based on the value)
    /// usage:
    /// 1] <Converter:BoolToColorConverter x:Key="BoolToColorConverter" />
    /// 2] <Label TextColor="{Binding BoolPropertyInViewModel, Converter={StaticResource BoolToColorConverter}, ConverterParameter=Red|Black}" />
    /// a color prefixed with "sr:" is looked up in the application resources.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var truetyColor = Color.Red;
            var falsyColor = Color.Default;

            if (parameter is string colorsText && !string.IsNullOrEmpty(colorsText))
            {
                // Only the first two segments are used. "Red" alone sets just the true color, and
                // "|Blue" makes true Transparent because an empty name maps to Transparent.
                var arr = colorsText.Split('|');
                truetyColor = GetColor(arr[0].Trim());
                if (arr.Length >= 2)
                {
                    falsyColor = GetColor(arr[1].Trim());
                }
            }

            if (value is bool b)
            {
                return b ? truetyColor : falsyColor;
            }

            // Non-bool input, including null, gives Color.Default. The parameter is still parsed
            // first, so an invalid color name throws even here.
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Color GetColor(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Color.Transparent;
            }
            // Example: "sr:Accent" reads the resource keyed "Accent"; a missing key or a non-Color
            // resource throws.
            if (name.StartsWith("sr:"))
            {
                var resourceName = name.Substring(3);
                if (string.IsNullOrEmpty(resourceName))
                {
                    throw new ArgumentException("The color resource name is empty.");
                }
                return (Color)Application.Current.Resources[resourceName];
            }

            // Accepts names and hex forms such as "Red" or "#FF0000"; a string it does not
            // recognize throws from the type converter.
            return (Color)new ColorTypeConverter().ConvertFromInvariantString(name);
        }
    }
}
