/*
 * StringLengthAttribute with the given maximum length, whose error message comes from the
 * localized Err_StringMaxLength resource.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SOLRELIO.GalreVik.Mobile.Common.Properties;

namespace SOLRELIO.Sys.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class StringLengthLocAttribute : StringLengthAttribute
    {
        /// <summary>
        /// The maximum length goes to the base attribute, which performs the length check.
        /// </summary>
        public StringLengthLocAttribute(int maximumLength) : base(maximumLength) {
            this.ErrorMessageResourceType = typeof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation);
            this.ErrorMessageResourceName = nameof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation.Err_StringMaxLength);
        }
    }
}
