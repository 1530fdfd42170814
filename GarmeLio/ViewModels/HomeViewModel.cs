/*
 * Drives the home page of the stock movement app. When the page is navigated to, it reads the
 * admin flag and the UseCodeStock setting from the app context. It resets the shared LocalStore
 * only when the navigation carries a Start key, which both LoginViewModel and StartViewModel send,
 * and then runs LoadData followed by MapData. StartCommand moves on to the article page and uses
 * CanNavigate to block repeated taps. RefreshCommand runs the same load and map steps again and
 * always clears IsRefreshing. Errors from any of these paths are shown through Message instead of
 * being thrown.
 */
using System;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GarmeLio.Models;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GarmeLio.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        #region Fields
        private bool _isAdmin;
        private bool _useCodeStock;
        /// <summary>
        /// This is the same LocalStore instance that is reset here when a new movement starts.
        /// </summary>
        private readonly LocalStore _localStore;
        private readonly IMyAppContext _appContext;
        private ICommand _startCommand;
        private ICommand _refreshCommand;
        #endregion Fields

        #region Properties
        public bool IsAdmin { get => _isAdmin; set => SetProperty(ref _isAdmin, value); }
        public bool UseCodeStock { get => _useCodeStock; set => SetProperty(ref _useCodeStock, value); }
        #endregion Properties

        #region Constructor
        public HomeViewModel(INavigationService navigationService, IPageDialogService pageDialogService, LocalStore localStore, IMyAppContext appContext) : base(navigationService, pageDialogService)
        {
            _localStore = localStore;
            _appContext = appContext;
            Title = Properties.Resources.MvtStocks;
        }
        #endregion Constructor

        #region Commands
        /// <summary>
        /// The command is created on first access and the same instance is returned after that.
        /// </summary>
        public ICommand StartCommand => _startCommand ?? (_startCommand = new DelegateCommand(ExecuteStartCommand));
        private async void ExecuteStartCommand()
        {
            if (!CanNavigate)
                return;
            // CanNavigate is cleared before the await, so a second tap made while navigation is
            // running returns at the check above. It is set back to true here only when navigation
            // throws.
            CanNavigate = false;
            // Clears any earlier error so that only a failure from this attempt is shown.
            Message = null;
            try
            {
                await NavigationService.Navigate2Async(ViewNames.Article);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true; // failed to navigate
            }
        }

        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new DelegateCommand(ExecuteRefreshCommand));
        private async void ExecuteRefreshCommand()
        {
            Message = null;
            try
            {
                // MapData runs only after LoadData finishes; if LoadData throws, the catch below
                // reports the error instead.
                await LoadData();
                MapData();

                // IsRefreshing is cleared on the success path and again in the catch, so the
                // refresh indicator stops either way.
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }
        #endregion Commands

        #region Private methods
        /// <summary>
        /// Prism recognize the parameter since the LoginViewModel pass this parameter in NavigationParameters
        /// because OnNavigatedTo override has a parameter INavigationParameters
        /// Important: see the LoginViewModel NavigationParameters
        /// </summary>
        /// <param name="parameters"></param>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The base handler runs before the app context values are read here.
            base.OnNavigatedTo(parameters);
            try
            {
                // The RunningCursor is disposed when the block ends, including when an exception
                // leaves it early.
                using (new RunningCursor(this))
                {
                    IsAdmin = _appContext.IsAdmin;
                    UseCodeStock = _appContext.Dossier.UseCodeStock;

                    Message = null;
                    // Only the presence of the key is checked, not its value, so "Start=true" from
                    // StartViewModel and { "Start", true } from LoginViewModel both reset the
                    // store.
                    if (parameters.ContainsKey("Start"))
                    {
                        _localStore.Reset();
                    }

                    await LoadData();
                    MapData();

                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        private async Task LoadData()
        {
            // Task.Yield lets the method yield back to the caller before it completes.
            await Task.Yield();
        }

        private void MapData()
        {
        }

        #endregion Private methods
    }
}
