/*
 * Server calls for sign-in, app version check and dossier lookup; the article controller casts it
 * to ProxyBase.
 */
using System.Threading.Tasks;

using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Web;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public interface IProxy
    {
        Task<SessionInfo> SignInAsync(string userName, string password);

        Task<string> CheckAppVersionAsync();
        Task<DossierInfo> GetAppDossierAsync();
    }
}
