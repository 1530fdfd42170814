/*
 * Holds the app name and version plus the signed-in user and dossier; through this interface the
 * user fields can be set only by SetUser.
 */
using SOLRELIO.GalreVik.Mobile.Common.Web;

namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    public interface IMyAppContext
    {
        string AppName { get; set; }
        string AppVersion { get; set; }

        string UserId { get; }
        string UserName { get; }
        string UserLang { get; }
        bool IsAdmin { get; }

        DossierInfo Dossier { get; }

        void SetUser(SessionInfo sessionInfo, DossierInfo dossierInfo);
    }
}
