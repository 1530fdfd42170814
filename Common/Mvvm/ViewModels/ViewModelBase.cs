/*
 * Base class for the app's view-models, with bindable properties for the header, app identity,
 * session, API endpoint and busy state, plus two shared commands. The constructor fills the
 * identity properties once from the container's app context, and `OnNavigatedTo` reloads the API
 * endpoint values from `AppSettings` each time the page is shown. `CanNavigate` guards both
 * commands against repeated taps. A command clears it before starting, sets it back only when it
 * fails or is declined, and the Prism navigation callbacks set it back to true on arrival and to
 * false on leaving. The setters of the composite properties' parts raise change notifications for
 * those composites, because the composites are computed and have no setters.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.Sys;
using SOLRELIO.Sys.Validation;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels
{
    /// <summary>
    /// Abstract base class for view-models.
    /// </summary>
    public abstract class ViewModelBase : MyValidatableBindableBase, IInitialize, INavigationAware, INavigatedAware, IDestructible, IRunningAware
    {
        /// <summary>
        /// Initializes a new instance of the `ViewModelBase` class.
        /// </summary>
        /// <param name="navigationService">Navigation Service</param>
        public ViewModelBase(INavigationService navigationService, IPageDialogService pageDialogService)
        {
            // Kept so that derived view-models and the commands below can use the throwing
            // navigation extensions and the alert dialogs.
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
            // Both types are resolved through the static container locator, so they must be
            // resolvable from the container when any view-model is constructed.
            _appSettings = ContainerLocator.Container.Resolve<AppSettings>();
            var appContext = ContainerLocator.Container.Resolve<IMyAppContext>();
            AppName = appContext.AppName;
            Version = appContext.AppVersion;
            // When no dossier is selected, the null-conditional leaves `DossierName` null instead
            // of throwing.
            DossierName = appContext.Dossier?.Denomination;
            LoggedUserName = appContext.UserName;
            // Starts true so the commands work even before the first `OnNavigatedTo` call.
            CanNavigate = true;
        }

        #region Properties

        private string _title;
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <remarks>Typically used as the header of the view in the view-model.</remarks>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value,  nameof(Title)); }
        }

        private string _appName;
        public string AppName
        {
            get { return _appName; }
            // The callback raises the change for `AppNameAndVersion`, so a binding to the
            // composite updates when either part changes.
            set { SetProperty(ref _appName, value, () => RaisePropertyChanged(nameof(AppNameAndVersion)), nameof(AppName)); }
        }

        private string _version;

        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value, () => RaisePropertyChanged(nameof(AppNameAndVersion)), nameof(Version)); }
        }

        /// <summary>
        /// For example, AppName "Foo" and Version "1.2" give "Foo 1.2". A null part becomes empty
        /// text, so a null AppName gives " 1.2".
        /// </summary>
        public string AppNameAndVersion => $"{AppName} {Version}";

        private string _dossierName;

        public string DossierName
        {
            get { return _dossierName; }
            set { SetProperty(ref _dossierName, value, nameof(DossierName)); }
        }

        private string _loggedUserName;
        public string LoggedUserName
        {
            get { return _loggedUserName; }
            set { SetProperty(ref _loggedUserName, value, nameof(LoggedUserName)); }
        }

        private string _apiEndPointUrl;

        public string ApiEndPointUrl
        {
            get { return _apiEndPointUrl; }
            // `ApiEndPointUrlFull` is derived from this property and `ApiDossierName`, so a change
            // to either part raises its notification.
            set { SetProperty(ref _apiEndPointUrl, value, () => RaisePropertyChanged(nameof(ApiEndPointUrlFull)), nameof(ApiEndPointUrl)); }
        }

        private string _apiDossierName;

        public string ApiDossierName
        {
            get { return _apiDossierName; }
            // The full URL joins both parts with '/': "base" and "D1" give "base/D1".
            // `string.Join` treats a null element as empty, so a null dossier gives "base/".
            set { SetProperty(ref _apiDossierName, value, () => RaisePropertyChanged(nameof(ApiEndPointUrlFull)), nameof(ApiDossierName)); }
        }

        /// <summary>
        /// Gets URL for app settings.
        /// </summary>
        public string ApiEndPointUrlFull => string.Join('/', ApiEndPointUrl, ApiDossierName); 

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value, nameof(Message)); }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value, nameof(IsRefreshing)); }
        }

        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
            set { SetProperty(ref _isRunning, value, nameof(IsRunning)); }
        }

        private bool _isLongRunning;
        public bool IsLongRunning
        {
            get { return _isLongRunning; }
            set { SetProperty(ref _isLongRunning, value, nameof(IsLongRunning)); }
        }

        /// <summary>
        /// Shared guard for the commands: false while a navigation is in progress or the page is
        /// not current.
        /// </summary>
        private bool _canNavigate;
        public bool CanNavigate
        {
            get { return _canNavigate; }
            set { SetProperty(ref _canNavigate, value, nameof(CanNavigate)); }
        }

        #endregion

        #region Services

        /// <summary>
        /// Navigation service.
        /// </summary>
        protected readonly INavigationService NavigationService;

        protected readonly IPageDialogService PageDialogService;

        /// <summary>
        /// Application settings.
        /// </summary>
        private readonly AppSettings _appSettings;

        #endregion

        #region Commands

        private DelegateCommand _appSettingsPageCommand;
        /// <summary>
        /// Gets the `DelegateCommand` for navigation to AppSettingsPage command.
        /// </summary>
        public DelegateCommand AppSettingsPageCommand
        {
            // The `??=` creates the command on first access and returns the same instance after
            // that, so bindings always see one command.
            get { return _appSettingsPageCommand ??= new DelegateCommand(ExecuteAppSettingsPageCommand);}
        }

        /// <summary>
        /// Executes the AppSettingsPage command.
        /// </summary>
        protected async virtual void ExecuteAppSettingsPageCommand()
        {
            if (!CanNavigate) return; // Avoid multi-click
            // Cleared before the await so that a second tap during the navigation returns early.
            // On success it stays false until `OnNavigatedTo` runs again for this view-model.
            CanNavigate = false;
            Message = null;
            try
            {
                // `Navigate2Async` throws when navigation fails, so a failure always reaches the
                // catch block below.
                await NavigationService.Navigate2Async("AppSettingsPage");
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                // The guard is restored only on failure, so the user can retry after reading the
                // message.
                CanNavigate = true;
            }
        }

        private DelegateCommand _signOutCommand;
        /// <summary>
        /// Gets the `DelegateCommand` for SignOut command.
        /// </summary>
        public DelegateCommand SignOutCommand
        {
            get { return _signOutCommand ??= new DelegateCommand(ExecuteSignOutCommand); }
        }

        /// <summary>
        /// Executes the SignOut command.
        /// </summary>
        protected async virtual void ExecuteSignOutCommand()
        {
            if (!CanNavigate) return; // Avoid multi-click
            CanNavigate = false;
            Message = null;
            try
            {
                // Returns true when the user picks the Yes button and false for No.
                var agree = await PageDialogService.DisplayAlertAsync("",
                                                                      Resources.ConfirmSignOutQuestion,
                                                                      Resources.Yes,
                                                                      Resources.No);
                if (agree)
                {
                    // Absolute navigation to a new `NavigationPage` root, which replaces the whole
                    // history so Back cannot return to signed-in pages.
                    await NavigationService.Navigate2NewRootAsync("LoginPage");
                }
                else
                {
                    // When the user declines, nothing navigates, so the guard must be restored
                    // here or the commands would stay blocked.
                    CanNavigate = true;
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }
        #endregion

        #region Prism Interface

        /// <summary>
        /// Initializes the view-model.
        /// </summary>
        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Handles the navigated from event.
        /// </summary>
        /// <remarks>This function is called after the elements on the page are unloaded.</remarks>
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Blocks the commands while this page is not the current one. `OnNavigatedTo`
            // re-enables them on return.
            CanNavigate = false;
        }

        /// <summary>
        /// Handles the navigated to event.
        /// </summary>
        /// <remarks>This function is called after the elements of the page are loaded.</remarks>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // Re-read from the `AppSettings` object on every arrival, so values changed while away
            // are shown when the page appears again.
            ApiEndPointUrl = _appSettings.ApiEndPointUrl;
            ApiDossierName = _appSettings.ApiDossierName;
            CanNavigate = true;
        }

        /// <summary>
        /// Destroys the view-model.
        /// </summary>
        /// <remarks>This typically disposes objects used by the view-model.</remarks>
        public virtual void Destroy()
        {

        }

        #endregion
    }
}
