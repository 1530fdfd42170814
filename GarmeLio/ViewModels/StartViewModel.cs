/*
 * Startup page that decides where the app goes when it opens. When the page appears, it checks the
 * server endpoint through the sign-in service. A bad version goes to the error page with the
 * server message. An error or any unlisted status goes to the settings page, with Login as the
 * next page. A valid endpoint triggers a silent re-sign-in attempt, which leads to Login on
 * failure or to AppHome with Start=true on success. Any exception thrown during startup sends the
 * user to the login page.
 */
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace GarmeLio.ViewModels
{
    public class StartViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region Fields
        private readonly ISignInService _signInService;
        #endregion Fields

        #region Constructor
        public StartViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISignInService signInService)
            : base(navigationService, pageDialogService)
        {
            _signInService = signInService;
            Title = Properties.Resources.AppTitle;
        }
        #endregion Constructor

        #region Public methods
        /// <summary>
        /// This is an async void lifecycle callback, so every exception from Startup has to be
        /// caught here; nothing else observes it.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                await Startup();
            }
            catch (Exception)
            {
                // When startup fails for any reason, the user falls back to the login page, which
                // can sign in again.
                await NavigationService.Navigate2AbsAsync(ViewNames.Login);
            }
        }

        public void OnDisappearing()
        {
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Setup the application
        /// </summary>
        /// <returns></returns>
        private async Task Startup()
        {
            var serverAccess = await _signInService.ValidateEndPointUrl();
            switch (serverAccess.Status)
            {
                case ServerAccessStatus.BadVersion:
                    // The server message is passed to the error page as a Message query parameter.
                    var errorParameters = new NavigationParameters($"Message={serverAccess.Message}");
                    await NavigationService.Navigate2AbsAsync(ViewNames.Error, errorParameters);
                    break;

                case ServerAccessStatus.Error:
                // Default shares the Error branch, so any status not handled by name goes to
                // settings with Login as the next page.
                default:
                    // NextPage tells the settings page where to go after it, and Message carries
                    // the server's reason.
                    var settingsParameters = new NavigationParameters($"NextPage={ViewNames.Login}&Message={serverAccess.Message}");
                    await NavigationService.Navigate2AbsAsync(ViewNames.AppSettings, settingsParameters);
                    break;

                case ServerAccessStatus.Valid:
                    // This tries to sign in again without the user, using data already stored on
                    // the device; false means the login page is needed.
                    var isSignedIn = await _signInService.TryResignInAsync();

                    // If we do not have a token on device, we must go sign on
                    if (!isSignedIn)
                    {
                        await NavigationService.Navigate2NewRootAsync(ViewNames.Login);
                        break;
                    }

                    // Start user's workflow
                    var homeParameters = new NavigationParameters("Start=true");
                    // The Start parameter makes HomeViewModel reset LocalStore, the same as after
                    // a manual login.
                    await NavigationService.Navigate2NewRootAsync(ViewNames.AppHome, homeParameters);
                    break;
            }
        }
        #endregion Private methods
    }
}
