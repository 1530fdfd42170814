/*
 * Sign-in screen that takes all of its login handling from LoginViewModelBase and changes only
 * where the app goes after a successful sign-in.
 */
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

namespace GarmeLio.ViewModels
{
    public class LoginViewModel : LoginViewModelBase
    {
        #region Constructor
        public LoginViewModel(INavigationService navigationService, IPageDialogService pageDialogService, AppSettings appSettings, ISignInService signInService)
            : base(navigationService, pageDialogService, appSettings, signInService)
        {
        }
        #endregion Constructor

        #region Overrides
        /// <summary>
        /// Override NavigateToAppEntryPage
        /// </summary>
        /// <returns></returns>
        protected override Task<INavigationResult> NavigateToAppEntryPage()
        {
            // Opens AppHome as a new root with Start set to true, so HomeViewModel clears
            // LocalStore after every login.
            return NavigationService.Navigate2NewRootAsync(ViewNames.AppHome,
                new NavigationParameters { { "Start", true } });
        }


        #endregion Overrides
    }
}
