/*
 * Holds one user's session data as plain settable properties: session and user identifiers,
 * display name, language, admin flag and a token.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Web
{
    public class SessionInfo
    {
        public string SessionId { get; set; }

        public string MachineName { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string UserLang { get; set; }

        public bool IsAdmin { get; set; }

        public string Token { get; set; }
    }
}
