/*
 * Holds application, user and dossier state; the user fields and Dossier have protected setters,
 * so outside code fills them only through SetUser.
 */
using SOLRELIO.GalreVik.Mobile.Common.Web;

namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class MyAppContext : IMyAppContext
{
    public string AppName { get; set; }
    public string AppVersion { get; set; }

    public string UserId { get; protected set; }
    public string UserName { get; protected set; }
    public string UserLang { get; protected set; }

    public bool IsAdmin { get; protected set; }

    public DossierInfo Dossier { get; protected set; }

    /// <summary>
    /// sessionInfo must not be null; dossierInfo is kept by reference, so later changes to that
    /// object show through Dossier.
    /// </summary>
    public void SetUser(SessionInfo sessionInfo, DossierInfo dossierInfo)
    {
        UserId = sessionInfo.UserId;
        UserName = sessionInfo.UserName;
        UserLang = sessionInfo.UserLang;
        IsAdmin = sessionInfo.IsAdmin;
        Dossier = dossierInfo;
    }
}
