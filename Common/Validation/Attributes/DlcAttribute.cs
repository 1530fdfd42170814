/*
 * Validation attribute that accepts an empty value, or a yy/MM/dd date string no more than one
 * year before today. Failures use the localized Err_InvalidDlc resource message, formatted with
 * the rejected value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using SOLRELIO.GalreVik.Mobile.Common.Properties;

namespace SOLRELIO.Sys.Validation
{
    /// <summary>
    /// Check if Date Limite de Consommation is valid (an empty value is valid)
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class DlcAttribute : ValidationAttribute
    {
        /// <summary>
        /// Pointing at a resource type and name makes ErrorMessageString come from the localized
        /// Validation resources.
        /// </summary>
        public DlcAttribute() {
            this.ErrorMessageResourceType = typeof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation);
            this.ErrorMessageResourceName = nameof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation.Err_InvalidDlc);
        }

        /// <summary>
        /// Non-string values are checked through their ToString text.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext) {
            /*
            This result is null for an empty value (no error)
            */

            var s = value?.ToString();

            if (! string.IsNullOrEmpty(s)) {
                if (!IsDlc(s)) {
                    return new ValidationResult(string.Format(ErrorMessageString, value));
                }
            }

            return ValidationResult.Success;
        }

        public static bool IsDlc(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return true;
            }
            // The null format provider means the current culture is used. A well-formed date
            // earlier than today minus one year is still rejected.
            if (!DateTime.TryParseExact(s, "yy/MM/dd", null, DateTimeStyles.None, out var dt))
            {
                return false;
            }
            else if (dt < DateTime.Today.AddYears(-1))
            {
                return false;
            }
            return true;
        }
    }
}
