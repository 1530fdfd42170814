using System;
using System.ComponentModel.DataAnnotations;
using SOLRELIO.GalreVik.Mobile.Common.Properties;

namespace SOLRELIO.Sys.Validation
{
    /// <summary>
    /// Check if Date Limite de Consommation is valid when the related property has the given state
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class DlcIfAttribute : DlcAttribute
    {
        private readonly string _relatedPropertyName;
        private readonly bool _state;

        /// <summary>
        /// relatedPropertyName must name a bool property on the validated object.
        /// </summary>
        public DlcIfAttribute(string relatedPropertyName, bool state) {
            _relatedPropertyName = relatedPropertyName;
            _state = state;
        }


        /// <summary>
        /// Applies the Dlc check only when the related property equals _state; otherwise always
        /// succeeds.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext) {
            /*
            This result is null for an empty value (no error)
            */

            var relatedProp = validationContext.ObjectType.GetProperty(_relatedPropertyName);
            // A misspelled property name fails loudly here instead of silently passing.
            if (relatedProp == null) {
                throw new ArgumentException("Property " + _relatedPropertyName + " not found.");
            }
            // A non-bool or null property value fails on this cast.
            var relatedval = (bool)relatedProp.GetValue(validationContext.ObjectInstance);

            if (relatedval == _state) {
                return base.IsValid(value, validationContext);
            }
            else {
                return ValidationResult.Success;
            }
        }
    }
}
