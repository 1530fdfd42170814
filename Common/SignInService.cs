/*
 * Signs users in through IProxy and keeps their credentials in AppSettings so a later re-sign-in
 * can reuse them. A successful sign-in saves the credentials, then fetches the app dossier, stores
 * session and dossier in AppContext and sets the culture from the user's language, in that order.
 * A null session leaves settings and context as they were. Server reachability is checked
 * separately by calling the version endpoint and turning exceptions into a ServerAccessResult.
 */
using System;
using System.Threading.Tasks;
using SOLRELIO.Sys;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Web;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public class SignInService : ISignInService
    {
        private readonly AppSettings _appSettings;
        private readonly IProxy _proxy;

        public IMyAppContext AppContext { get; private set; }

        public SignInService(IMyAppContext appContext, AppSettings appSettings, IProxy proxy)
        {
            AppContext = appContext;
            _appSettings = appSettings;
            _proxy = proxy;
        }

        public async Task<ServerAccessResult> ValidateEndPointUrl()
        {
            return await ValidateServerAccess();
        }

        /// <summary>
        /// Returns false without a request when no user name is stored, and otherwise tries the
        /// stored password.
        /// </summary>
        public async Task<bool> TryResignInAsync()
        {
            var userName = _appSettings.UserName;
            if (!string.IsNullOrEmpty(userName))
            {
                var password = _appSettings.Password;
                return await TrySignInAsyncPrivate(userName, password);
            }
            return false;
        }

        public async Task<bool> TrySignInAsync(string userName, string password)
        {
            // Pour forcer une nouvelle connection
            _appSettings.UserName = null;
            // Clearing and saving before the attempt means a failed sign-in leaves no old
            // credentials for TryResignInAsync to reuse.
            _appSettings.Password = null;
            await _appSettings.SaveAsync();
            return await TrySignInAsyncPrivate(userName, password);
        }

        private async Task<bool> TrySignInAsyncPrivate(string userName, string password)
        {
            var sessionInfo = await SignInAsync(userName, password);
            if (sessionInfo != null)
            {
                _appSettings.UserName = userName;
                _appSettings.Password = password;
                // The credentials are saved before the dossier is fetched, so they stay stored
                // even if that fetch throws.
                await _appSettings.SaveAsync();
                var webappDossier = await GetAppDossierAsync();
                AppContext.SetUser(sessionInfo, webappDossier); // Mise à jour du context //
                LanguageHelper.SetCulture(sessionInfo.UserLang);
                return true;
            }
            return false;
        }

        private Task<SessionInfo> SignInAsync(string userName, string password)
        {
            return _proxy.SignInAsync(userName, password);
        }

        private async Task<DossierInfo> GetAppDossierAsync()
        {
            return await _proxy.GetAppDossierAsync();
        }

        // ========================
        // Check serveur access
        // ========================
        private async Task<ServerAccessResult> ValidateServerAccess()
        {
            try
            {
                await _proxy.CheckAppVersionAsync();
                return new ServerAccessResult(ServerAccessStatus.Valid, null);
            }
            catch (UserMessageException uex)
            {
                // Codes 9000 and 9001 map to BadVersion. Any other UserMessageException, or any
                // other exception, maps to Error with its message.
                if (uex.Code == 9000 || uex.Code == 9001)
                    return new ServerAccessResult(ServerAccessStatus.BadVersion, uex.Message);
                return new ServerAccessResult(ServerAccessStatus.Error, uex.Message);
            }
            catch (Exception ex)
            {
                return new ServerAccessResult(ServerAccessStatus.Error, ex.Message);
            }
        }
    }
}
