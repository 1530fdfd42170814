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
        public async void OnAppearing()
        {
            try
            {
                await Startup();
            }
            catch (Exception)
            {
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
            var intention = await _signInService.ValidateEndPointUrl();
            switch (intention.Status)
            {
                case ServerAccessStatus.BadVersion:
                    var parameters1 = new NavigationParameters($"Message={intention.Message}");
                    await NavigationService.Navigate2AbsAsync(ViewNames.Error, parameters1);
                    break;

                case ServerAccessStatus.Error:
                default:
                    var parameters2 = new NavigationParameters($"NextPage={ViewNames.Login}&Message={intention.Message}");
                    await NavigationService.Navigate2AbsAsync(ViewNames.AppSettings, parameters2);
                    break;

                case ServerAccessStatus.Valid:
                    var isSignedIn = await _signInService.TryResignInAsync();

                    // If we do not have a token on device, we must go sign on
                    if (!isSignedIn)
                    {
                        await NavigationService.Navigate2NewRootAsync(ViewNames.Login);
                        break;
                    }

                    // Start user's workflow
                    var parameters3 = new NavigationParameters("Start=true");
                    await NavigationService.Navigate2NewRootAsync(ViewNames.AppHome, parameters3);
                    break;
            }
        }
        #endregion Private methods
    }
}
