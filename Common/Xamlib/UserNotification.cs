/*
 * Chooses the text shown for an exception: a UserMessageException's own message, whether direct or
 * wrapped in a ServerException, or else a generic mobile or API error resource.
 */
using System;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.Sys;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib
{
    public static class UserNotification
    {
        public static string GetExceptionMessage(Exception ex)
        {
            var isServerEx = (ex is ServerException);
            // For a ServerException the inner exception is tested. If that is null or not a
            // UserMessageException, the result is ErrApiRequest.
            var shownEx = isServerEx ? ex.InnerException : ex;
            if (shownEx is UserMessageException)
                return shownEx.Message;
            if (!isServerEx)
                return Resources.ErrOnMobile;
            return Resources.ErrApiRequest;
        }
    }
}
