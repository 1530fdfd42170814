/*
 * Turns a language code into one of four supported culture names and applies that culture.
 * SetCulture and GetCurrentLang both go through NormalizedLang, so any unlisted code, such as
 * "es", becomes "en-US".
 */
using System;
using System.Globalization;
using System.Threading;

namespace SOLRELIO.GalreVik.Mobile.Common.AppHelpers
{
    public static class LanguageHelper
    {
        public static CultureInfo SetCulture(string lang)
        {
            var newCulture = new CultureInfo(NormalizedLang(lang));

            // The two defaults cover threads with no culture of their own; the two
            // Thread.CurrentThread lines change the calling thread at once.
            CultureInfo.DefaultThreadCurrentCulture = newCulture;
            CultureInfo.DefaultThreadCurrentUICulture = newCulture;
            Thread.CurrentThread.CurrentCulture = newCulture;
            Thread.CurrentThread.CurrentUICulture = newCulture;

            return newCulture;
        }

        public static string GetCurrentLang()
        {
            return NormalizedLang(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
        }

        public static string NormalizedLang(string lang)
        {
            // lang must not be null. Case is ignored, so "DE" gives "de-DE", and "uk" maps to
            // "en-US" like "en".
            switch (lang.ToLowerInvariant())
            {
                case "fr": return "fr-FR";
                case "uk":
                case "en": return "en-US";

                case "nl": return "nl-NL";

                case "de": return "de-DE";
                default:
                    return "en-US";
            }
        }
    }
}
