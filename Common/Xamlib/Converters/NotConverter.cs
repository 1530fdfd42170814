/*
 * Value converter that inverts a bool binding value for one-way use.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters
{
    /// <summary>
    /// returns the inverted boolean value
    /// usage:
    /// 1] <Converter:NotConverter  x:Key="NotConverter" />
    /// 2] <TextEditor IsVisible="{Binding IsMessageEditable, Converter={StaticResource NotConverter}}"/>
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool input, including null, gives false rather than true, so a bound IsVisible
            // stays false when the source has no bool.
            if (value is bool boolValue)
            {
                return !boolValue;
            } else {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so two-way bindings cannot use this converter.
            throw new NotImplementedException();
        }
    }
}
