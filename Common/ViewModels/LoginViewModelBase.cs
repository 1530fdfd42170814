/*
 * A base view model for sign-in pages that prefills the user name from the app settings on
 * navigation. Its sign-in command asks the sign-in service to check the credentials, then lets the
 * derived class navigate to its entry page. CanNavigate stays false while an attempt runs, and
 * Message carries the failure text.
 */
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public abstract class LoginViewModelBase : ViewModelBase
    {
        #region Attributs privés

        private readonly AppSettings _appSettings;
        private readonly ISignInService _signInService;
        private string _userName;
        private string _password;

        private DelegateCommand _signInCommand;

        #endregion


        #region Constructeur

        protected LoginViewModelBase(INavigationService navigationService, IPageDialogService dialogService, AppSettings appSettings, ISignInService signInService)
            : base(navigationService, dialogService)
        {
            Title = Resources.SignIn;

            _appSettings = appSettings;
            _signInService = signInService;
        }

        #endregion


        #region Propriétés

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command.
        /// </summary>
        public DelegateCommand SignInCommand => _signInCommand ?? (_signInCommand = new DelegateCommand(ExecuteSignInCommand));

        #endregion


        #region Méthodes

        /// <summary>
        /// Navigue vers la page d'entrée de l'application une fois l'utilisateur connecté
        /// </summary>
        protected abstract Task<INavigationResult> NavigateToAppEntryPage();

        /// <summary>
        /// On success the method returns without resetting CanNavigate, so it stays false after
        /// navigation. After a failure or an error it is set back to true so the user can retry.
        /// Errors from the sign-in call or the navigation go to Message rather than out of this
        /// async void method.
        /// </summary>
        private async void ExecuteSignInCommand()
        {
            if (!CanNavigate) return; // Evite les clics multiples
            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    if (await _signInService.TrySignInAsync(UserName, Password))
                    {
                        await NavigateToAppEntryPage();
                        return;
                    }
                }
                Message = Resources.SignInFailed;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
            CanNavigate = true;
        }

        #endregion


        #region Surcharges Mvvm

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Replaces whatever UserName held each time the page is navigated to; the password is
            // left unchanged.
            UserName = _appSettings.UserName;
        }

        #endregion
    }
}
