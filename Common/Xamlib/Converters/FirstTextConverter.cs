/*
 * Value converter that returns the first string of a string collection, or null for an empty
 * collection or any other input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters
{
    public class FirstTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only ICollection<string> qualifies: a string array or List<string> works, but a
            // plain IEnumerable<string> gives null.
            if (value is ICollection<string> list)
            {
                return list.FirstOrDefault();
            } else {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
