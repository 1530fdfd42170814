/*
 * Shared logic for the two locker-choice screens: the user picks a stock and casier by hardware
 * scan, typed barcode, a tap on a stock row or a browse page, and the choice is written into the
 * shared LocalStore through the subclass's SetCasier. Each selection path except browsing first
 * clears the current choice, then refuses a casier that CasierEqualsOther reports as the same as
 * the other side, then calls MapData so the displayed codes and HasCasier are rebuilt from
 * LocalStore. HasCasier enables NextCommand, which hands off to the subclass's NavigateToNextPage.
 * The scanner event is attached in OnNavigatedTo and removed in OnNavigatedFrom, so scans reach
 * only the page being shown.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Audio;
using SOLRELIO.GalreVik.Mobile.Common.Dtos;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using GarmeLio.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GarmeLio.ViewModels
{
    public abstract class CasierBaseViewModel: ViewModelBase
    {
        private string _codeBar;
        /// <summary>
        /// Typed barcode bound to the entry field; the lookup, row-selection and browse commands
        /// reset it to null when they finish, so the field empties after each attempt.
        /// </summary>
        public string CodeBar
        {
            get => _codeBar;
            set => SetProperty(ref _codeBar, value);
        }

        private string _codeStock;
        /// <summary>
        /// Display copies filled by the subclass's OnMapData from LocalStore; LocalStore, not these
        /// properties, holds the real selection.
        /// </summary>
        public string CodeStock
        {
            get => _codeStock;
            protected set => SetProperty(ref _codeStock, value);
        }

        private string _codeCasier;
        public string CodeCasier
        {
            get => _codeCasier;
            protected set => SetProperty(ref _codeCasier, value);
        }

        private bool _hasCasier;
        /// <summary>
        /// True when CodeStock is non-empty after MapData; NextCommand observes it to enable or
        /// disable itself.
        /// </summary>
        public bool HasCasier
        {
            get => _hasCasier;
            protected set => SetProperty(ref _hasCasier, value);
        }

        private string _libelleAndVentilText;
        public string LibelleAndVentilText
        {
            get => _libelleAndVentilText;
            protected set => SetProperty(ref _libelleAndVentilText, value);
        }

        private string _serialLotText;
        public string SerialLotText
        {
            get => _serialLotText;
            private set => SetProperty(ref _serialLotText, value);
        }

        private IList<StockCasierQu> _stockCasierQuList;
        /// <summary>
        /// Per-casier stock rows for the current article, replaced on each LoadArtInfoStock call; a
        /// tapped row is passed to SelectStockCasierQuCommand.
        /// </summary>
        public IList<StockCasierQu> StockCasierQuList
        {
            get => _stockCasierQuList;
            protected set => SetProperty(ref _stockCasierQuList, value);
        }

        /// <summary>
        /// Shared state carried across the screens; subclasses write the chosen casier into it via
        /// SetCasier.
        /// </summary>
        protected readonly LocalStore LocalStore;
        private readonly Proxy _proxy;
        protected readonly IMapper Mapper;
        private readonly IAudio _audioService;
        private readonly IScannerService _scanner;

        /// <summary>
        /// SetCasier(null) must clear the subclass's selection, because each selection path calls
        /// it before trying a new casier.
        /// </summary>
        protected abstract void SetCasier(IStockCasier casier);
        protected abstract void OnMapData();
        /// <summary>
        /// Returning true refuses the candidate with the LockersFromAndToAreSame message instead of
        /// selecting it.
        /// </summary>
        protected abstract bool CasierEqualsOther(IStockCasier casier);
        protected abstract Task NavigateToNextPage();

        public CasierBaseViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            LocalStore localStore, IProxy proxy, IMapper mapper) : base(navigationService, pageDialogService)
        {
            LocalStore = localStore;
            // The cast requires the concrete Proxy; any other IProxy implementation throws
            // InvalidCastException here.
            _proxy = (Proxy)proxy;
            Mapper = mapper;
            _audioService = DependencyService.Get<IAudio>();
            _scanner = DependencyService.Get<IScannerService>();
        }

        /// <summary>
        /// async void because it is an event handler; passing true makes failures beep, unlike the
        /// typed path.
        /// </summary>
        async void OnScanDataCollected(object sender, StatusEventArgs e)
        {
            await GetCasierByCb(e.BarCodeData, true);
        }

        private ICommand _getCasierByCbCommand;
        public ICommand GetCasierByCbCommand => _getCasierByCbCommand ??=
        new DelegateCommand(ExecuteGetCasierByCbCommand);

        async void ExecuteGetCasierByCbCommand()
        {
            await GetCasierByCb(CodeBar, false);
        }

        private bool _searching;
        /// <summary>
        /// Looks a casier up by barcode and, when found and not the same as the other side, stores
        /// it and navigates on at once. Example: an unknown code sets ErrUnknownLocker formatted
        /// with that code, beeps if scanned, and leaves the selection cleared, so MapData sets
        /// HasCasier to false.
        /// </summary>
        private async Task GetCasierByCb(string codeBar, bool isBarCode)
        {
            // Drops a second lookup, such as a scan arriving during a typed search, while one is
            // still awaiting the proxy.
            if (_searching)
                return;

            try
            {
                _searching = true;
                Message = null;

                using (new RunningCursor(this))
                {
                    // Clearing first means a failed or refused lookup leaves no stale casier
                    // selected.
                    SetCasier(null);

                    var casierDto = await _proxy.GetCasierByCbAsync(codeBar);
                    if (casierDto == null)
                    {
                        Message = string.Format(Resources.ErrUnknownLocker, codeBar);

                        if (isBarCode)
                            _audioService.Beep();
                    }
                    else
                    {
                        var casier = Mapper.Map<StockCasier>(casierDto);
                        if (CasierEqualsOther(casier))
                        {
                            Message = Properties.Resources.LockersFromAndToAreSame;
                            if (isBarCode)
                                _audioService.Beep();

                        }
                        else
                        {
                            SetCasier(casier);
                            await NavigateToNextPage();
                        }
                    }

                    // Runs on every non-throwing outcome, including after navigation, so labels
                    // and HasCasier match LocalStore.
                    MapData();
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                if (isBarCode)
                    _audioService.Beep();
            }
            finally
            {
                // Reset in finally so the field empties and lookups are allowed again even after
                // an exception.
                CodeBar = null;
                _searching = false;
            }
        }

        private ICommand _selectStockCasierQuCommand;
        public ICommand SelectStockCasierQuCommand => _selectStockCasierQuCommand ??=
        new DelegateCommand<StockCasierQu>(ExecuteSelectStockCasierQuCommand);

        /// <summary>
        /// Selects a row without navigating; the user still advances with NextCommand. CanNavigate
        /// doubles as a re-entry guard here.
        /// </summary>
        void ExecuteSelectStockCasierQuCommand(StockCasierQu selectedStockCasierQu)
        {
            if (!CanNavigate)
                return;

            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    SetCasier(null);
                    if (CasierEqualsOther(selectedStockCasierQu))
                    {
                        Message = Properties.Resources.LockersFromAndToAreSame;
                    }
                    else
                    {
                        SetCasier(selectedStockCasierQu);
                    }
                    MapData();
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
            finally
            {
                CodeBar = null;
                CanNavigate = true;
            }
        }

        private ICommand _browseCasierCommand;
        public ICommand BrowseCasierCommand => _browseCasierCommand ??=
        new DelegateCommand(ExecuteBrowseCasierCommand);

        /// <summary>
        /// Fetches the full casier list and opens BrowseCasiers with it under the key Casiers;
        /// CanNavigate is restored only when this fails, so on success this method leaves it false.
        /// </summary>
        async void ExecuteBrowseCasierCommand()
        {
            if (!CanNavigate)
                return;

            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    var casierListItemDtos = await _proxy.GetCasiersListAsync();
                    var casierListItems = Mapper.Map<List<CasierListItem>>(casierListItemDtos);

                    var parameters = new NavigationParameters { { "Casiers", casierListItems } };
                    await NavigationService.Navigate2Async(ViewNames.BrowseCasiers, parameters);
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
            finally
            {
                CodeBar = null;
            }
        }

        private ICommand _refreshCommand;
        public ICommand RefreshCommand => _refreshCommand ??=
        new DelegateCommand(ExecuteRefreshCommand);

        /// <summary>
        /// Reloads the stock rows; IsRefreshing is cleared on both outcomes so a pull-to-refresh
        /// indicator stops.
        /// </summary>
        async void ExecuteRefreshCommand()
        {
            Message = null;

            try
            {
                await LoadArtInfoStock();
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        private ICommand _nextCommand;
        public ICommand NextCommand => _nextCommand ??=
        new DelegateCommand(ExecuteNextCommand).ObservesCanExecute(() => HasCasier);

        /// <summary>
        /// Success leaves CanNavigate false in this method; only a failure re-enables it.
        /// </summary>
        private async void ExecuteNextCommand()
        {
            if (!CanNavigate)
                return;

            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    await NavigateToNextPage();
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Detaching keeps scans made on a later page from running this page's lookup.
            _scanner.OnScanDataCollected -= OnScanDataCollected;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Message = null;

            try
            {
                // Attached on each arrival and detached in OnNavigatedFrom, so the handler is
                // active only while the page is shown.
                _scanner.OnScanDataCollected += OnScanDataCollected;

                // CasierKey carries a casier handed to this page; it is mapped through Mapper and
                // goes through the same same-casier check as the other selection paths.
                if (parameters.ContainsKey("CasierKey"))
                {
                    SetCasier(null);

                    var casier = parameters.GetValue<IStockCasier>("CasierKey");
                    var casierCopy = Mapper.Map<IStockCasier>(casier);
                    if (CasierEqualsOther(casierCopy))
                    {
                        Message = Properties.Resources.LockersFromAndToAreSame;
                    }
                    else
                    {
                        SetCasier(casierCopy);
                    }
                }

                // Called even without CasierKey so labels and HasCasier reflect whatever
                // LocalStore already holds.
                MapData();

                await LoadArtInfoStock();

                CodeBar = null;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CodeBar = null;
            }
        }

        /// <summary>
        /// Order matters: OnMapData must fill CodeStock before HasCasier is derived from it.
        /// </summary>
        private void MapData()
        {
            LibelleAndVentilText = LocalStore.LibelleAndVentilText;
            SerialLotText = LocalStore.SerialLotText;
            OnMapData();
            HasCasier = !string.IsNullOrEmpty(CodeStock);
        }

        /// <summary>
        /// Ventilation and SerialLot are mapped from LocalStore so the request is scoped to the
        /// current article's ventilation and serial/lot values.
        /// </summary>
        private async Task LoadArtInfoStock()
        {
            var ventilation = Mapper.Map<Ventilation>(LocalStore);
            var serialLot = Mapper.Map<SerialLot>(LocalStore);

            StockCasierQuList = await _proxy.GetStockCasierQuListAsync(LocalStore.IdArticle, ventilation, serialLot, false);

        }
    }
}
