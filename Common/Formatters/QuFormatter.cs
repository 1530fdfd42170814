/*
 * One-way converter that shows quantities with the dossier's number of quantity decimals: numeric
 * values are formatted with FormatHelper.NumFormat(DecimalesQu), and anything else falls back to
 * its own ToString.
 */
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Formatters;
public class QuFormatter : IValueConverter
{
    readonly IMyAppContext _appContext;

    public QuFormatter(IMyAppContext appContext) => _appContext = appContext;
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Reads Dossier from the app context, so MyAppContext.SetUser must have supplied a dossier
        // before any conversion.
        var format = FormatHelper.NumFormat(_appContext.Dossier.DecimalesQu);

        if (_appContext != null)
        {
                 // ToString(format) uses the current thread culture; the culture argument is not
                 // used.
                 if (value is short s) return s.ToString(format);
            else if (value is int i) return i.ToString(format);
            else if (value is long l) return l.ToString(format);
            else if (value is float f) return f.ToString(format);
            else if (value is double d) return d.ToString(format);
            else if (value is decimal t) return t.ToString(format);
        }
        // Non-numeric values use their own ToString, and null returns null.
        return value?.ToString();
    }
    /// <summary>
    /// Throws on any write-back, so it only suits one-way bindings.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotImplementedException();
}
