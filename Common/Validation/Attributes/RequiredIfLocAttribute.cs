/*
 * Validation attribute that makes a value required only while a named bool property of the
 * validated object equals a given state. It uses the localized Err_IsRequired message. Both
 * property names are resolved by reflection on the validated object's type.
 */
using System;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using System.ComponentModel.DataAnnotations;

namespace SOLRELIO.Sys.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredIfLocAttribute : ValidationAttribute
    {
        private readonly string _relatedPropertyName;
        private readonly bool _state;

        /// <summary>
        /// Optional name of a string property on the validated object. When that property's value
        /// is non-empty, it replaces the display name shown in the error message.
        /// </summary>
        public string DisplayProp { get; set; }

        public RequiredIfLocAttribute(string relatedPropertyName, bool state) {
            this.ErrorMessageResourceType = typeof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation);
            this.ErrorMessageResourceName = nameof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation.Err_IsRequired);
            _relatedPropertyName = relatedPropertyName;
            _state = state;
        }


        protected override ValidationResult IsValid(object value, ValidationContext validationContext) {
            // An unknown DisplayProp name throws ArgumentException, so a misspelled name fails at
            // validation time.
            if (!string.IsNullOrEmpty(this.DisplayProp)) {
                var displayProp = validationContext.ObjectType.GetProperty(this.DisplayProp);
                if (displayProp == null) {
                    throw new ArgumentException("Property " + this.DisplayProp + " not found.");
                }

                var displayVal = (string)displayProp.GetValue(validationContext.ObjectInstance);

                if (!string.IsNullOrEmpty(displayVal)) {
                    validationContext.DisplayName = displayVal;
                }
            }

            var relatedProp = validationContext.ObjectType.GetProperty(_relatedPropertyName);
            if (relatedProp == null) {
                throw new ArgumentException("Property " + _relatedPropertyName + " not found.");
            }

            // The related property must hold a bool; the cast fails on any other value.
            var relatedval = (bool)relatedProp.GetValue(validationContext.ObjectInstance);

            if (relatedval == _state) {
                // Only null and "" count as missing, so whitespace passes. With state true, a
                // value of "" fails while the related property is true and passes while it is
                // false.
                if (value == null || (value is string && (string)value == string.Empty)) {
                    return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
                }
            }

            return ValidationResult.Success;
        }
    }
}
