/*
 * Edits the quantity and default flag of one article stock row in a given casier. OnNavigatedTo
 * takes the selected StockCasierQu, maps article details and LocalStore data onto the view model
 * through AutoMapper, then sets the casier, default flag and quantity from the row. OkCommand
 * builds the request from LocalStore plus this view model's own values, sends the new quantity
 * with the old and new default flags, and goes back passing ReloadArticle.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using GarmeLio.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GarmeLio.ViewModels
{
    public class ChangeArticleStockViewModel: ViewModelBase
    {
        private string _imageArticle;
        public string ImageArticle
        {
            get => _imageArticle;
            set => SetProperty(ref _imageArticle, value);
        }

        private string _references;
        public string References
        {
            get => _references;
            private set => SetProperty(ref _references, value);
        }

        private string _unite;
        public string Unite
        {
            get => _unite;
            private set => SetProperty(ref _unite, value);
        }
   
        private string _codeStock;
        public string CodeStock
        {
            get => _codeStock;
            set => SetProperty(ref _codeStock, value);
        }
    
        private string _codeCasier;

        public string CodeCasier
        {
            get => _codeCasier;
            set => SetProperty(ref _codeCasier, value);
        }

        private string _libelleAndVentilText;
        public string LibelleAndVentilText
        {
            get => _libelleAndVentilText;
            private set => SetProperty(ref _libelleAndVentilText, value);
        }

        private string _serialLotText;
        public string SerialLotText
        {
            get => _serialLotText;
            private set => SetProperty(ref _serialLotText, value);
        }

        private string _stockCasierText;
        public string StockCasierText
        {
            get => _stockCasierText;
            set => SetProperty(ref _stockCasierText, value);
        }

        private bool _isDefault;
        public bool IsDefault
        {
            get => _isDefault;
            set => SetProperty(ref _isDefault, value);
        }

        private decimal? _qu;
        public decimal? Qu
        {
            get => _qu;
            set => SetProperty(ref _qu, value);
        }

        /// <summary>
        /// Decimal places allowed for quantities, read from the app context's Dossier on each
        /// access.
        /// </summary>
        public int DecimalesQu => _appContext.Dossier.DecimalesQu;

        private readonly IMyAppContext _appContext;
        private readonly LocalStore _localStore;
        private readonly Proxy _proxy;
        private readonly IMapper _mapper;
      

        public ChangeArticleStockViewModel(
            INavigationService navigationService, 
            IPageDialogService dialogService,
            IMyAppContext appContext, LocalStore localStore, IProxy proxy, IMapper mapper)
            : base(navigationService, dialogService)
        {
            _appContext = appContext;
            _localStore = localStore;
            _proxy = (Proxy)proxy;
            _mapper = mapper;
            Title = Properties.Resources.StockCorrection;
        }

        private ICommand _plusMinusCommand;
        public ICommand PlusMinusCommand => _plusMinusCommand ??=
            new DelegateCommand<string>(ExecutePlusMinusCommand);

        /// <summary>
        /// Adds the parsed integer step to Qu, treating null as 0, and clamps at zero. Example: Qu
        /// 2.5 with "1" gives 3.5; Qu null with "-1" gives -1, stored as 0.
        /// </summary>
        void ExecutePlusMinusCommand(string increment)
        {
            var newValue = Qu.GetValueOrDefault() + int.Parse(increment);
            Qu = newValue >= 0 ? newValue : 0;
        }

        private ICommand _okCommand;
        public ICommand OkCommand => _okCommand ??=
            new DelegateCommand(ExecuteOkCommand, CanExecuteOkCommand)
                .ObservesProperty(()=> Qu);

        /// <summary>
        /// ObservesProperty on Qu re-evaluates this whenever Qu changes, so OK is disabled while
        /// the quantity is empty.
        /// </summary>
        bool CanExecuteOkCommand()
        {
            return Qu != null;
        }

        /// <summary>
        /// Default flag as loaded, kept apart from IsDefault so the proxy call receives both the
        /// old and the new value.
        /// </summary>
        private bool _wasDefault;

        private async void ExecuteOkCommand()
        {
            if (!CanNavigate)
                return;

            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    // The store supplies article, ventilation and lot identity; mapping this view
                    // model onto the same object then adds the values edited on this screen.
                    IArtIdRefVentilLotStock artIdRefVentilLotStock = _mapper.Map<ArtIdRefVentilLotStock>(_localStore);

                    _mapper.Map(this, artIdRefVentilLotStock);

                    // Qu ?? 0 only satisfies the non-nullable parameter; CanExecuteOkCommand
                    // already disables OK while Qu is null.
                    await _proxy.ChangeArtLotQuAndIsDefault(artIdRefVentilLotStock, _wasDefault, IsDefault, Qu ?? 0);

                    // Passed back as ReloadArticle = true when returning to the previous page.
                    var parameters = new NavigationParameters { { "ReloadArticle", true } };
                    await NavigationService.GoBackAsync(parameters);
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                // CanNavigate is restored only on failure; on success the page is left by going
                // back.
                CanNavigate = true;
            }    
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Message = null;

            try
            {
                // Without a SelectedStockCasierQu parameter nothing is loaded and the fields keep
                // their current values.
                if (parameters.TryGetValue("SelectedStockCasierQu", out StockCasierQu selectedStockCasierQu))
                {
                    await GetDataAsync(selectedStockCasierQu);
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        async Task GetDataAsync(StockCasierQu stockCasierQu)
        {
            var articleInfo = await _proxy.GetArticleByIdAsync(_localStore.IdArticle);
            // Mapping order is article info, then LocalStore, then the explicit assignments below,
            // so the selected row wins for the properties it sets.
            _mapper.Map(articleInfo, this);
            _mapper.Map(_localStore, this);

            CodeStock = stockCasierQu.CodeStock;
            CodeCasier = stockCasierQu.CodeCasier;
            IsDefault = stockCasierQu.IsDefault;
            _wasDefault = stockCasierQu.IsDefault;
            Qu = stockCasierQu.QuCas;

            // Must run after CodeStock and CodeCasier are set, because StockCasierText is built
            // from them.
            CalculateProps();
        }

        void CalculateProps()
        {
            LibelleAndVentilText = _localStore.LibelleAndVentilText;
            SerialLotText = _localStore.SerialLotText;
            StockCasierText = FormatHelper.CasierText(CodeStock, CodeCasier);
        }
    }
}
