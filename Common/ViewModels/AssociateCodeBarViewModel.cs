/*
 * Links a barcode received on navigation to an article chosen by the user, together with its
 * ventilation and serial/lot values. The user finds the article by typed search, by a scan, or by
 * browsing the article list and coming back with an ArticleLot parameter. Each route ends in
 * LoadDataAsync, which fills the view model and derives the display and validity flags in
 * CalculateProps. Dialogs let the user change the ventilation and serial/lot values. The associate
 * command sends the barcode and article to the proxy, then goes back with the resulting lot.
 * CanNavigate serves as a busy gate shared by all commands.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Audio;
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Extensions;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class AssociateCodeBarViewModel : ViewModelBase, IArtIdRefVentilLot
    {
        #region Attributs

        private readonly ArticleVentilController _artVentilController;
        private readonly ProxyBase _proxy;
        private readonly IMapper _mapper;
        private readonly IAudio _audioService;
        private readonly IScannerService _scanner;

        /// <summary>
        /// Set only from the WithNegatives parameter on a new navigation; passed to the article
        /// search and to the serial/lot dialog.
        /// </summary>
        private bool _withNegatives;

        private string _codeBar;
        private string _search;
        private Guid _idArticle;
        private string _refArticle;
        private string _refArtFou;
        private string _refArtFab;
        private string _libelle;
        private string _imageArticle;
        private string _unite;
        private string _codeStockDef;
        private string _codeCasierDef;
        private bool _isVentil;
        private bool _numSerieRequis;
        private bool _numLotRequis;
        private bool _gererDLC;
        private string _codeVentil1;
        private string _codeVentil2;
        private string _codeVentil3;
        private string _numSerie;
        private string _numLot;

        /// <summary>
        /// Derived state, recomputed in LoadDataAsync and CalculateProps. The commands' CanExecute
        /// checks observe HasArticle, IsVentil, SerLotRequis and HasValidArticle.
        /// </summary>
        private bool _hasArticle;
        private bool _isDefaultCasier;
        private bool _ventilIsMissing;
        private bool _hasValidArticle;
        private string _references;
        private string _casierDefText;
        private string _libelleAndVentil;
        private bool _serLotRequis;
        private string _serialLotText;

        private ICommand _searchArticleCommand;
        private ICommand _browseArticleCommand;
        private ICommand _changeVentilCommand;
        private ICommand _changeSerLotCommand;
        private ICommand _associateCodeBarCommand;

        #endregion


        #region Constructeur

        public AssociateCodeBarViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            ArticleVentilController artVentilController, IProxy proxy, IMapper mapper)
            : base(navigationService, pageDialogService)
        {
            _artVentilController = artVentilController;
            // The injected IProxy must be a ProxyBase; any other implementation makes this cast
            // throw InvalidCastException.
            _proxy = (ProxyBase)proxy;
            _mapper = mapper;
            // The audio and scanner services come from the Xamarin.Forms DependencyService, not
            // from injection, so the platform implementations are used.
            _audioService = DependencyService.Get<IAudio>();
            _scanner = DependencyService.Get<IScannerService>();

            // Default image shown until an article is loaded; the mapping in LoadDataAsync may
            // replace it.
            ImageArticle = "article.png";
        }

        #endregion


        #region Propriétés

        // Code à barres, clé primaire
        public string CodeBar
        {
            get => _codeBar;
            private set => SetProperty(ref _codeBar, value);
        }

        /// <summary>
        /// Bound to the search entry; cleared after every search or browse attempt.
        /// </summary>
        public string Search
        {
            get => _search;
            set => SetProperty(ref _search, value);
        }

        public Guid IdArticle
        {
            get => _idArticle;
            private set => SetProperty(ref _idArticle, value);
        }

        public string RefArticle
        {
            get => _refArticle;
            private set => SetProperty(ref _refArticle, value);
        }

        public string RefArtFou
        {
            get => _refArtFou;
            private set => SetProperty(ref _refArtFou, value);
        }

        public string RefArtFab
        {
            get => _refArtFab;
            private set => SetProperty(ref _refArtFab, value);
        }

        public string Libelle
        {
            get => _libelle;
            private set => SetProperty(ref _libelle, value);
        }

        public string ImageArticle
        {
            get => _imageArticle;
            private set => SetProperty(ref _imageArticle, value);
        }

        public string Unite
        {
            get => _unite;
            private set => SetProperty(ref _unite, value);
        }

        public string CodeStockDef
        {
            get => _codeStockDef;
            private set => SetProperty(ref _codeStockDef, value);
        }

        public string CodeCasierDef
        {
            get => _codeCasierDef;
            private set => SetProperty(ref _codeCasierDef, value);
        }

        public bool IsVentil
        {
            get => _isVentil;
            private set => SetProperty(ref _isVentil, value);
        }

        public bool NumSerieRequis
        {
            get => _numSerieRequis;
            private set => SetProperty(ref _numSerieRequis, value);
        }

        public bool NumLotRequis
        {
            get => _numLotRequis;
            private set => SetProperty(ref _numLotRequis, value);
        }

        public bool GererDLC
        {
            get => _gererDLC;
            private set => SetProperty(ref _gererDLC, value);
        }

        /// <summary>
        /// Unlike the article properties, these have public setters. They hold the current
        /// ventilation codes and serial/lot numbers, which the edit dialogs start from and
        /// CalculateProps formats.
        /// </summary>
        public string CodeVentil1
        {
            get => _codeVentil1;
            set => SetProperty(ref _codeVentil1, value);
        }

        public string CodeVentil2
        {
            get => _codeVentil2;
            set => SetProperty(ref _codeVentil2, value);
        }

        public string CodeVentil3
        {
            get => _codeVentil3;
            set => SetProperty(ref _codeVentil3, value);
        }

        public string NumSerie
        {
            get => _numSerie;
            set => SetProperty(ref _numSerie, value);
        }

        public string NumLot
        {
            get => _numLot;
            set => SetProperty(ref _numLot, value);
        }


        /// <summary>
        /// True once LoadDataAsync got a non-null article from the proxy; every article command
        /// depends on it.
        /// </summary>
        public bool HasArticle
        {
            get => _hasArticle;
            private set => SetProperty(ref _hasArticle, value);
        }

        public bool IsDefaultCasier
        {
            get => _isDefaultCasier;
            private set => SetProperty(ref _isDefaultCasier, value);
        }

        /// <summary>
        /// True when the article needs ventilation but none is set; see CalculateProps.
        /// </summary>
        public bool VentilIsMissing
        {
            get => _ventilIsMissing;
            private set => SetProperty(ref _ventilIsMissing, value);
        }

        public bool HasValidArticle
        {
            get => _hasValidArticle;
            private set => SetProperty(ref _hasValidArticle, value);
        }

        public string References
        {
            get => _references;
            private set => SetProperty(ref _references, value);
        }

        public string CasierDefText
        {
            get => _casierDefText;
            private set => SetProperty(ref _casierDefText, value);
        }

        public string LibelleAndVentil
        {
            get => _libelleAndVentil;
            private set => SetProperty(ref _libelleAndVentil, value);
        }

        /// <summary>
        /// True when serial number, lot number or DLC management applies to the article; enables
        /// ChangeSerLotCommand.
        /// </summary>
        public bool SerLotRequis
        {
            get => _serLotRequis;
            private set => SetProperty(ref _serLotRequis, value);
        }

        public string SerialLotText
        {
            get => _serialLotText;
            private set => SetProperty(ref _serialLotText, value);
        }

        #endregion


        #region Méthodes

        /// <summary>
        /// Each scan while the page is shown searches by barcode. The handler is attached in
        /// OnNavigatedTo and removed in OnNavigatedFrom.
        /// </summary>
        private async void OnScanDataCollected(object sender, StatusEventArgs e)
        {
            await SearchArticle(e.BarCodeData, isBarCode: true);
        }

        #endregion


        #region Commandes

        #region SearchArticleCommand
        public ICommand SearchArticleCommand => _searchArticleCommand ?? (_searchArticleCommand = new DelegateCommand(ExecuteSearchArticleCommand));

        /// <summary>
        /// Typed searches are not treated as barcodes, so their errors do not beep.
        /// </summary>
        private async void ExecuteSearchArticleCommand()
        {
            await SearchArticle(Search, isBarCode: false);
        }
        #endregion


        /// <summary>
        /// Shared by typed and scanned searches, and the controller's result decides the outcome.
        /// Navigate means the controller has taken over navigation, Ok loads the found lot, and
        /// NotFound shows the unknown-article message with the search text.
        /// </summary>
        private async Task SearchArticle(string search, bool isBarCode)
        {
            // A search arriving while another command holds the gate is dropped, not queued.
            if (!CanNavigate) { return; }
            CanNavigate = false;
            Message = null;

            try
            {
                // recherche article
                var searchInfos = await _artVentilController.SearchArticle(search, isBarCode, false, _withNegatives);

                switch (searchInfos.response)
                {
                    case SearchArticleResponse.Navigate:
                        // Returns without reopening CanNavigate here, unlike the other cases.
                        return;
                    case SearchArticleResponse.Ok:
                        await LoadDataAsync(searchInfos.artLot);
                        break;
                    case SearchArticleResponse.NotFound:
                        Message = string.Format(Resources.ErrUnknownArticle, search);
                        break;
                }
                CanNavigate = true;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);

                // Only scanned searches beep on failure.
                if (isBarCode)
                {
                    _audioService.Beep();
                }

                CanNavigate = true;
            }
            finally
            {
                // Search is cleared whatever the outcome, including after a scan, which does not
                // use it.
                Search = null;
            }
        }



        #region BrowseArticleCommand
        public ICommand BrowseArticleCommand => _browseArticleCommand ?? (_browseArticleCommand = new DelegateCommand(ExecuteBrowseArticleCommand));

        /// <summary>
        /// Opens the article list and asks it to return ventilation and serial/lot values; the
        /// choice comes back as the ArticleLot parameter handled in OnNavigatedTo. On success
        /// CanNavigate stays false while this page is left, and it is reopened only on failure.
        /// </summary>
        private async void ExecuteBrowseArticleCommand()
        {
            if (!CanNavigate) { return; }
            CanNavigate = false;
            Message = null;

            try
            {
                var parameters = new NavigationParameters { { "GetVentilSerLot", true } };
                await NavigationService.Navigate2Async(ViewNames.BrowseArticles, parameters);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
            finally
            {
                Search = null;
            }
        }
        #endregion


        #region ChangeVentilCommand
        /// <summary>
        /// ObservesProperty re-evaluates CanExecute whenever HasArticle or IsVentil changes, so the
        /// button follows the loaded article.
        /// </summary>
        public ICommand ChangeVentilCommand => _changeVentilCommand ?? (_changeVentilCommand = new DelegateCommand(ExecuteChangeVentilCommand, CanExecuteChangeVentilCommand)
            .ObservesProperty(() => HasArticle).ObservesProperty(() => IsVentil));

        private bool CanExecuteChangeVentilCommand()
        {
            return HasArticle && IsVentil;
        }

        private async void ExecuteChangeVentilCommand()
        {
            if (!CanNavigate) { return; }
            CanNavigate = false;
            Message = null;

            try
            {
                IVentilation lastVentil = new Ventilation();        // Ventilation : saisie précédente
                lastVentil.SetVentil(this);

                // Demander à l'utilisateur
                IVentilation newVentil = await _artVentilController.EditVentilDialog(_idArticle, lastVentil);

                // Si l'utilisateur ok
                if (newVentil != null)
                {
                    // A null result means the dialog was cancelled and the values stay unchanged.
                    // Otherwise the new codes are applied and the flags and texts recomputed,
                    // which can clear VentilIsMissing and enable association.
                    this.SetVentil(newVentil);
                    CalculateProps();
                }
                CanNavigate = true;
            }
            catch (Exception ex)
            {
                CanNavigate = true;
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }
        #endregion


        #region ChangeSerLotCommand
        public ICommand ChangeSerLotCommand => _changeSerLotCommand ?? (_changeSerLotCommand = new DelegateCommand(ExecuteChangeSerLotCommand, CanExecuteChangeSerLotCommand)
            .ObservesProperty(() => HasArticle).ObservesProperty(() => SerLotRequis));

        private bool CanExecuteChangeSerLotCommand()
        {
            return HasArticle && SerLotRequis;
        }

        private async void ExecuteChangeSerLotCommand()
        {
            if (!CanNavigate) { return; }
            CanNavigate = false;
            Message = null;

            try
            {
                ISerialLot lastSerialLot = new SerialLot();        // SerialLot : saisie précédente
                lastSerialLot.SetSerialLot(this);

                // Passes the article's serial, lot and DLC flags, and the negatives setting from
                // navigation, to the dialog.
                SerialLotOptions options = new SerialLotOptions
                {
                    NumSerieRequis = NumSerieRequis,
                    NumLotRequis = NumLotRequis,
                    GererDLC = GererDLC,
                    WithVentilLotsNegatives = _withNegatives,
                };

                // Demander à l'utilisateur
                ISerialLot newSerialLot = await _artVentilController.EditSerialLotDialog(_idArticle, this, lastSerialLot, null, options: options);

                // Si l'utilisateur ok
                if (newSerialLot != null)
                {
                    // Serial/lot values do not affect HasValidArticle; CalculateProps here
                    // refreshes SerialLotText.
                    this.SetSerialLot(newSerialLot);
                    CalculateProps();
                }
                CanNavigate = true;
            }
            catch (Exception ex)
            {
                CanNavigate = true;
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }
        #endregion


        #region AssociateCodeBarCommand
        /// <summary>
        /// Enabled only for a loaded article whose required ventilation is present.
        /// </summary>
        public ICommand AssociateCodeBarCommand => _associateCodeBarCommand ?? (_associateCodeBarCommand = new DelegateCommand(ExecuteAssociateCodeBarCommand, CanExecuteAssociateCodeBarCommand)
            .ObservesProperty(() => HasArticle).ObservesProperty(() => HasValidArticle));

        private bool CanExecuteAssociateCodeBarCommand()
        {
            return HasArticle && HasValidArticle;
        }

        private async void ExecuteAssociateCodeBarCommand()
        {
            if (!CanNavigate) { return; }
            CanNavigate = false;
            Message = null;

            try
            {
                // Snapshot of the current article and its ventilation and serial/lot values, used
                // both for the server call and as the result handed back.
                IArtIdRefVentilLot lot = new ArtIdRefVentilLot(this);
                // The third argument is true when the article has ventilation or any serial/lot
                // requirement.
                await _proxy.AssociateCodeBar(lot, CodeBar, IsVentil || SerLotRequis);

                NavigationParameters parameters = new NavigationParameters
                    { { "Source", ViewNames.AssociateCodeBar }, { "ArticleLot", lot } };
                // Source tells the previous page where the ArticleLot came from.
                await NavigationService.GoBackAsync(parameters);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }
        #endregion

        #endregion


        #region Surcharges Mvvm

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Pairs with the subscription in OnNavigatedTo; without it, each return to this page
            // would add another handler and run the search once per handler.
            _scanner.OnScanDataCollected -= OnScanDataCollected;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // Scanner
                _scanner.OnScanDataCollected += OnScanDataCollected;

                Message = null;

                // A new navigation carries the barcode. Any other mode, such as returning from the
                // article list, may carry the chosen ArticleLot instead.
                if (parameters.GetNavigationMode() == NavigationMode.New)
                {
                    if (parameters.ContainsKey("CodeBar"))
                    {
                        // Provenance : [ScanCodCompPage] (via [SelectCodeBarPage])
                        string code = parameters.GetValue<string>("CodeBar");
                        // WithNegatives is read only when CodeBar is present.
                        _withNegatives = parameters.GetValue<bool>("WithNegatives");

                        // An empty or null code leaves CodeBar and the title as they were.
                        if (!string.IsNullOrEmpty(code))
                        {
                            CodeBar = code;
                            Title = string.Format(Resources.AssociateCodeBar, CodeBar);
                        }
                    }
                }
                else if (parameters.ContainsKey("ArticleLot"))
                {
                    // Provenance [BrowseArticlesPge]
                    var articleLot = parameters.GetValue<IArtIdRefVentilLot>("ArticleLot");
                    if (articleLot != null)
                    {
                        // Fills the page with the article chosen in the list, along with its
                        // ventilation and serial/lot values.
                        await LoadDataAsync(articleLot);
                    }
                }
            }
            catch (Exception ex)
            {
                // Async void override: nothing awaits it, so exceptions from loading are shown
                // here.
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        #endregion


        /// <summary>
        /// Loads the article by id from the proxy, passing a null id for a null lot, and maps it
        /// onto this view model with AutoMapper's Map(source, destination). The order matters:
        /// CasierDefText and SerLotRequis read the mapped properties, the lot's ventilation and
        /// serial/lot values are applied after the mapping, and CalculateProps runs last on the
        /// final state.
        /// </summary>
        private async Task LoadDataAsync(IArtIdRefVentilLot artLot)
        {
            var article = await _proxy.GetArticleByIdAsync(artLot?.IdArticle);

            // With no article, HasArticle is false, and the ventilation, serial/lot and associate
            // commands are all disabled.
            HasArticle = article != null;
            _mapper.Map(article, this);

            CasierDefText = FormatHelper.CasierText(CodeStockDef, CodeCasierDef);
            SerLotRequis = NumSerieRequis || NumLotRequis || GererDLC;

            this.SetVentil(artLot);
            this.SetSerialLot(artLot);

            CalculateProps();
        }

        /// <summary>
        /// Example: IsVentil true with HasVentil() false gives VentilIsMissing true, so
        /// HasValidArticle is false and AssociateCodeBarCommand stays disabled. Once a ventilation
        /// is entered, both flags flip. Serial/lot values only change SerialLotText.
        /// </summary>
        private void CalculateProps()
        {
            VentilIsMissing = IsVentil && !this.HasVentil();
            HasValidArticle = HasArticle && !VentilIsMissing;

            LibelleAndVentil = FormatHelper.LibelleAndVentilText(Libelle, CodeVentil1, CodeVentil2, CodeVentil3);
            SerialLotText = FormatHelper.SerialLotText(NumSerie, NumLot);
        }
    }
}
