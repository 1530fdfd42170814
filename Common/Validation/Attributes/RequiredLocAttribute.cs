/*
 * RequiredAttribute whose error message comes from the localized Err_IsRequired resource.
 */
using System;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using System.ComponentModel.DataAnnotations;

namespace SOLRELIO.Sys.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredLocAttribute : RequiredAttribute
    {
        /// <summary>
        /// Setting the resource type and name here means that any use of this attribute gets the
        /// localized message.
        /// </summary>
        public RequiredLocAttribute() {
            this.ErrorMessageResourceType = typeof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation);
            this.ErrorMessageResourceName = nameof(SOLRELIO.GalreVik.Mobile.Common.Properties.Validation.Err_IsRequired);
        }
    }
}
