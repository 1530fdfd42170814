/*
 * Carries a numeric result code together with a message text.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Web
{
    public class UserResponse
    {
        public int Code { get; set; }

        public string Message { get; set; }
    }
}
