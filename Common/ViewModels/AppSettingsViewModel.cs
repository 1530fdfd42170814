/*
 * Lets the user edit the API endpoint URL and folder name, check them against the server and save
 * them. OnNavigatedTo reads an optional target page and an optional message to show. The OK
 * command copies the entered values into the shared AppSettings, validates them through the
 * sign-in service and saves them. It then either makes the target page the new navigation root or
 * goes back.
 */
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class AppSettingsViewModel : ViewModelBase
    {
        #region Attributs privés

        private readonly AppSettings _appSettings;
        private readonly ISignInService _signInService;
        /// <summary>
        /// Page opened as a new root after saving. It is set only from the NextPage navigation
        /// parameter; when it is null or empty, the OK command goes back instead.
        /// </summary>
        private string _nextPage;

        private DelegateCommand _okCommand;

        #endregion


        #region Constructeur

        public AppSettingsViewModel(INavigationService navigationService, IPageDialogService dialogService, AppSettings appSettings, ISignInService signInService)
            : base(navigationService, dialogService)
        {
            Title = Resources.DfMobileSettingsTitle;

            _appSettings = appSettings;
            _signInService = signInService;
        }

        #endregion


        #region Propriétés

        public DelegateCommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(ExecuteOkCommand));

        #endregion


        #region Méthodes

        private async void ExecuteOkCommand()
        {
            Message = null;

            try
            {
                // The values are copied into the settings before validation. When validation fails
                // they stay in that object, but SaveAsync is not reached, so nothing is persisted.
                _appSettings.ApiEndPointUrl = ApiEndPointUrl;
                _appSettings.ApiDossierName = ApiDossierName;

                // Validation points d'extrémité 
                ServerAccessResult result = await _signInService.ValidateEndPointUrl();
                if (!result.IsValid)
                {
                    Message = result.Message;
                    return;
                }

                await _appSettings.SaveAsync();

                if (!String.IsNullOrEmpty(_nextPage))
                {
                    await NavigationService.Navigate2NewRootAsync(_nextPage);
                }
                else
                {
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, saving or navigation becomes the displayed
                // message; the method is async void, so nothing else would observe it.
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        #endregion


        #region Surcharges Mvvm

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Clears any earlier message first, so only a message passed in the Message parameter
            // is shown on arrival.
            Message = null;

            if (parameters.ContainsKey("NextPage"))
            {
                _nextPage = parameters.GetValue<string>("NextPage");
            }

            if (parameters.ContainsKey("Message"))
            {
                Message = parameters.GetValue<string>("Message");
            }
        }

        #endregion

    }
}
