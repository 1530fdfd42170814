/*
 * Drives the article lookup screen. A typed search or a scanned barcode goes to
 * ArticleVentilController, and a found article is loaded from the Proxy into the shared
 * LocalStore. The article is then mapped onto this view model, and its bin stock list is fetched.
 * The ventilation and serial-lot commands open dialogs, write the results back into LocalStore,
 * then recompute the flags and reload stock. The CanNavigate flag blocks overlapping commands:
 * each guarded command clears it first, and sets it back only when the command stays on this page
 * or fails. The scanner handler is attached on navigation to the page and detached on navigation
 * away.
 */
using AutoMapper;
using GarmeLio.Models;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Audio;
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SOLRELIO.GalreVik.Mobile.Common.Properties;

namespace GarmeLio.ViewModels
{
	public class ArticleViewModel : ViewModelBase
	{
		#region Properties

		private string _search;
		public string Search
		{
			get { return _search; }
			set { SetProperty(ref _search, value); }
		}

		private string _imageArticle;
		public string ImageArticle
		{
			get { return _imageArticle; }
			set { SetProperty(ref _imageArticle, value); }
		}

		private string _references;
		public string References
		{
			get { return _references; }
			private set { SetProperty(ref _references, value); }
		}

		private string _unite;
		public string Unite
		{
			get { return _unite; }
			private set { SetProperty(ref _unite, value); }
		}

		private bool _isVentil;
		public bool IsVentil
		{
			get { return _isVentil; }
			private set { SetProperty(ref _isVentil, value); }
		}

		private IList<StockCasierQu> _stockCasierQuList;
		public IList<StockCasierQu> StockCasierQuList
		{
			get { return _stockCasierQuList; }
			private set { SetProperty(ref _stockCasierQuList, value); }
		}

		private bool _hasArticle;
		public bool HasArticle
		{
			get { return _hasArticle; }
			private set { SetProperty(ref _hasArticle, value); }
		}

		private bool _ventilIsMissing;
		public bool VentilIsMissing
		{
			get { return _ventilIsMissing; }
			private set { SetProperty(ref _ventilIsMissing, value); }
		}

		private bool _hasValidArticle;
		public bool HasValidArticle
		{
			get { return _hasValidArticle; }
			private set { SetProperty(ref _hasValidArticle, value); }
		}

		private string _libelleAndVentilText;
		public string LibelleAndVentilText
		{
			get { return _libelleAndVentilText; }
			private set { SetProperty(ref _libelleAndVentilText, value); }
		}

		private string _serialLotText;
		public string SerialLotText
		{
			get { return _serialLotText; }
			private set { SetProperty(ref _serialLotText, value); }
		}

		private decimal? _qu;
		public decimal? Qu
		{
			get { return _qu; }
			set { SetProperty(ref _qu, value); }
		}

		/// <summary>
		/// Read from the app context's Dossier on every access; nothing here raises a change
		/// notification for it.
		/// </summary>
		public int DecimalesQu => _appContext.Dossier.DecimalesQu;

		#endregion

		#region Fields

		private readonly LocalStore _localStore;
		private readonly IMyAppContext _appContext;
		private readonly ArticleVentilController _artVentilController;
		private readonly Proxy _proxy;
		private readonly IMapper _mapper;
		private readonly IAudio _audioService;
		private readonly IScannerService _scanner;
		/// <summary>
		/// Holds the last scanned barcode. Empty means the latest lookup was typed or browsed. It
		/// decides whether a scan repeats the last one, and whether MapArticle starts Qu at 1.
		/// </summary>
		private string _oldBarCode = string.Empty;

		#endregion

		#region Constructor

		public ArticleViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
			LocalStore localStore, IMyAppContext appContext, ArticleVentilController artVentilController, IProxy proxy, IMapper mapper) : base(navigationService, pageDialogService)
		{
			_localStore = localStore;
			_appContext = appContext;
			_artVentilController = artVentilController;
			// A direct cast, so any other IProxy implementation throws InvalidCastException here.
			_proxy = (Proxy)proxy;
			_mapper = mapper;

			// Platform services come from the Xamarin DependencyService, not from constructor
			// injection.
			_audioService = DependencyService.Get<IAudio>();
			_scanner = DependencyService.Get<IScannerService>();

			Title = Resources.Article;

			ImageArticle = "article.png";
		}

		#endregion

		#region Event handlers

		private async void OnScanDataCollected(object sender, StatusEventArgs e)
		{
			// A repeat of the same barcode adds 1 to Qu instead of searching again. For example,
			// scanning code X loads the article with Qu 1, and scanning X again makes Qu 2.
			// _oldBarCode is set even when the search fails, so a repeat then only increments Qu.
			if (e.BarCodeData == _oldBarCode)
				Qu = Qu.GetValueOrDefault() + 1;
			else
			{
				_oldBarCode = e.BarCodeData;
				await SearchArticle(e.BarCodeData, true);
			}
		}

		#endregion

		#region Command SearchArticle

		private ICommand _searchArticleCommand;
		public ICommand SearchArticleCommand
		{
			get
			{
				return _searchArticleCommand ?? (_searchArticleCommand = new DelegateCommand(ExecuteSearchArticleCommand));
			}
		}

		private async void ExecuteSearchArticleCommand()
		{
			// Clearing the last barcode means the next scan always triggers a lookup, and
			// MapArticle leaves Qu null for this result.
			_oldBarCode = string.Empty;
			await SearchArticle(Search, false);
		}

		private async Task SearchArticle(string search, bool isBarCode)
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				var result = await _artVentilController.SearchArticle(search, isBarCode, true, true);
				// Navigate means the controller has left the page itself, so CanNavigate stays
				// false, though finally still clears Search. Any unlisted response falls through
				// to CanNavigate = true.
				switch (result.response)
				{
					case SearchArticleResponse.Navigate:
						return;
					case SearchArticleResponse.Ok:
						await LoadDataAsync(result.artLot);
						break;
					case SearchArticleResponse.NotFound:
						Message = String.Format(Resources.ErrUnknownArticle, search);
						break;
				}
				CanNavigate = true;
			}
			catch (Exception ex) {
				Message = UserNotification.GetExceptionMessage(ex);
				// Only scanned lookups beep on error; typed searches just show the message.
				if (isBarCode)
					_audioService.Beep();
				CanNavigate = true;
			}
			finally {
				// Runs on every path, including the early return for Navigate.
				Search = null;
			}
		}

		#endregion

		#region Command BrowseArticle

		private ICommand _browseArticleCommand;
		public ICommand BrowseArticleCommand
		{
			get
			{
				return _browseArticleCommand ?? (_browseArticleCommand = new DelegateCommand(ExecuteBrowseArticleCommand));
			}
		}

		private async void ExecuteBrowseArticleCommand()
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				// The browsed article will then be loaded with Qu left null, as for a typed
				// search.
				_oldBarCode = string.Empty;
				NavigationParameters parameters = new NavigationParameters
				{
					{ "GetVentilSerLot",  true }
				};
				await NavigationService.Navigate2Async(ViewNames.BrowseArticles, parameters);
				return;//==> deferred CanNavigate=true
			}
			catch (Exception ex) {
				Message = UserNotification.GetExceptionMessage(ex);
				CanNavigate = true;
			}
			finally {
				Search = null;
			}

		}

		#endregion

		#region Command CreateArticle

		private ICommand _createArticleCommand;
		public ICommand CreateArticleCommand
		{
			get { return _createArticleCommand ?? (_createArticleCommand = new DelegateCommand(ExecuteCreateArticleCommand)); }
		}

		/// <summary>
		/// After a successful navigation CanNavigate stays false; only a failure restores it here.
		/// </summary>
		private async void ExecuteCreateArticleCommand()
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				await NavigationService.Navigate2Async(ViewNames.CreateArticle);
			}
			catch (Exception ex) {
				CanNavigate = true;
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		#endregion

		#region Command ChangeArtInfo

		private ICommand _changeVentilCommand;
		public ICommand ChangeVentilCommand
		{
			get
			{
				// ObservesProperty re-evaluates CanExecute whenever HasArticle or IsVentil raises
				// a change.
				return _changeVentilCommand ?? (_changeVentilCommand =
					new DelegateCommand(ExecuteChangeVentilCommand, CanExecuteChangeVentilCommand).ObservesProperty(() => HasArticle).ObservesProperty(() => IsVentil));
			}
		}
		private bool CanExecuteChangeVentilCommand()
		{
			return HasArticle && IsVentil;
		}

		private async void ExecuteChangeVentilCommand()
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				// The dialog starts from the ventilation currently held in LocalStore. A null
				// result leaves the store and the screen untouched.
				IVentilation ventil = _mapper.Map<Ventilation>(_localStore);
				IVentilation result = await _artVentilController.EditVentilDialog(_localStore.IdArticle, ventil);
				if (result != null)
				{
					// The store must be updated first: CalculateProps reads the new codes from it,
					// and LoadArtInfoStock filters stock by them.
					_mapper.Map(result, _localStore); //update the local store with the new ventilations
					CalculateProps();
					await LoadArtInfoStock();
				}
				CanNavigate = true;
			}
			catch (Exception ex) {
				CanNavigate = true;
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		private ICommand _changeSerLotCommand;
		public ICommand ChangeSerLotCommand
		{
			get
			{
				return _changeSerLotCommand ?? (_changeSerLotCommand =
					new DelegateCommand(ExecuteChangeSerLotCommand, CanExecuteChangeSerLotCommand).ObservesProperty(() => HasArticle));
			}
		}
		private bool CanExecuteChangeSerLotCommand()
		{
			return HasArticle;
		}

		private async void ExecuteChangeSerLotCommand()
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				var serLot = _mapper.Map<SerialLot>(_localStore);
				// Requirement flags are copied from the store; WithVentilLotsNegatives is always
				// true on this screen.
				var opts = new SerialLotOptions()
				{
					NumSerieRequis = _localStore.NumSerieRequis,
					NumLotRequis = _localStore.NumLotRequis,
					GererDLC = _localStore.GererDLC,
					WithVentilLotsNegatives = true
				};

				ISerialLot result =
					await _artVentilController.EditSerialLotDialog(_localStore.IdArticle, _localStore, serLot, null, opts);
				if (result != null)
				{
					// The same order applies as for ventilation: store first, then flags, then the
					// stock reload.
					_mapper.Map(result, _localStore); //update the local store with the new serial lot
					CalculateProps();
					await LoadArtInfoStock();
				}
				CanNavigate = true;
			}
			catch (Exception ex) {
				CanNavigate = true;
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		#endregion

		#region Command SelectStockCasierQu

		private ICommand _selectStockCasierQuCommand;
		public ICommand SelectStockCasierQuCommand
		{
			get { return _selectStockCasierQuCommand ?? (_selectStockCasierQuCommand = new DelegateCommand<StockCasierQu>(ExecuteSelectStockCasierQuCommand)); }
		}

		/// <summary>
		/// The tapped row is passed on unchanged under the "SelectedStockCasierQu" key.
		/// </summary>
		private async void ExecuteSelectStockCasierQuCommand(StockCasierQu selectedStockCasierQu)
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				NavigationParameters parameters = new NavigationParameters()
				{
					{"SelectedStockCasierQu", selectedStockCasierQu }
				};
				await NavigationService.Navigate2Async(ViewNames.ChangeArticleStock, parameters);
			}
			catch (Exception ex) {
				Message = UserNotification.GetExceptionMessage(ex);
				CanNavigate = true;
			}
		}

		#endregion

		#region Command Label

		private ICommand _labelCommand;
		public ICommand LabelCommand
		{
			// ObservesCanExecute uses HasArticle directly as the CanExecute value, so the label
			// button follows the article state.
			get { return _labelCommand ?? (_labelCommand = new DelegateCommand(ExecuteLabelCommand).ObservesCanExecute(() => HasArticle)); }
		}

		/// <summary>
		/// This command is not guarded by CanNavigate. The busy cursor covers only the print call,
		/// so it is gone before the confirmation alert appears.
		/// </summary>
		private async void ExecuteLabelCommand()
		{
			Message = null;
			try
			{
				using (new RunningCursor(this))
				{
					await _proxy.PrintLabel(_localStore.IdArticle, "ArticleLabel");
				}
				await PageDialogService.DisplayAlertAsync(string.Empty,
					Resources.LabelPrinted,
					Resources.Ok);
			}
			catch (Exception ex)
			{
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		#endregion

		#region Command PlusMinus

		private ICommand _plusMinusCommand;
		public ICommand PlusMinusCommand
		{
			get
			{
				return _plusMinusCommand ?? (_plusMinusCommand = new DelegateCommand<string>(ExecutePlusMinusCommand, CanExecutePlusMinusCommand).
						ObservesProperty(() => HasArticle));
			}
		}

		private bool CanExecutePlusMinusCommand(string increment)
		{
			return HasArticle;
		}

		private void ExecutePlusMinusCommand(string increment)
		{
			// int.Parse throws FormatException on a non-integer parameter. The result is clamped
			// at zero. For example, Qu null with "-1" gives 0 + -1 = -1, which becomes 0. Qu 2.5
			// with "+1" gives 3.5.
			var qu = Qu.GetValueOrDefault() + int.Parse(increment);
			Qu = qu >= 0 ? qu : 0;
		}

		#endregion

		#region Command Refresh

		private ICommand _refreshCommand;
		public ICommand RefreshCommand
		{
			get { return _refreshCommand ?? (_refreshCommand = new DelegateCommand(ExecuteRefreshCommand)); }
		}

		private async void ExecuteRefreshCommand()
		{
			Message = null;
			try
			{
				await ReloadDataAsync();
				// IsRefreshing is cleared on both paths so the pull-to-refresh indicator always
				// stops.
				IsRefreshing = false;
			}
			catch (Exception ex)
			{
				IsRefreshing = false;
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		#endregion

		#region Command Next

		private ICommand _nextCommand;
		public ICommand NextCommand
		{
			get { return _nextCommand ?? (_nextCommand = new DelegateCommand(ExecuteNextCommand, CanExecuteNextCommand).
				ObservesProperty(() => HasValidArticle).ObservesProperty(() => Qu));
			}
		}

		private bool CanExecuteNextCommand()
		{
			// With Qu null the lifted comparison is false, so the command stays disabled.
			return HasValidArticle && Qu > 0;
		}

		private async void ExecuteNextCommand()
		{
			if (!CanNavigate)
				return;
			CanNavigate = false;
			Message = null;
			try
			{
				// The quantity goes into the shared LocalStore before navigation. A null value
				// would become 0, but CanExecute already requires Qu > 0.
				_localStore.Qu = Qu.GetValueOrDefault();
				await NavigationService.Navigate2Async(ViewNames.CasierFrom);
			}
			catch (Exception ex)
			{
				Message = UserNotification.GetExceptionMessage(ex);
				CanNavigate = true;
            }
		}

		#endregion

		#region Navigation

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
			// Detaching here stops scans made on other pages from triggering lookups on this one.
			_scanner.OnScanDataCollected -= OnScanDataCollected;
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			Message = null;
			try
			{
				// Attached on every arrival and balanced by the detach in OnNavigatedFrom.
				_scanner.OnScanDataCollected += OnScanDataCollected;

				// A back navigation that brings no "ArticleLot" refreshes the current article from
				// the store's IdArticle. When an "ArticleLot" is present, it takes priority and a
				// full load runs instead.
				if (parameters.GetNavigationMode() == NavigationMode.Back && !parameters.ContainsKey("ArticleLot"))
				{
					await ReloadDataAsync();
					return;
				}

				if (parameters.ContainsKey("ArticleLot"))
				{
					IArtIdRefVentilLot artLot = parameters.GetValue<IArtIdRefVentilLot>("ArticleLot");
					if (artLot != null)
						await LoadDataAsync(artLot);
				}
			}
			catch (Exception ex)
			{
				Message = UserNotification.GetExceptionMessage(ex);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The store is reset before both maps. artLot is mapped after the article info, so its
		/// values win for any member both set. MapArticle must run before CalculateProps, which
		/// reads IsVentil as set by that mapping.
		/// </summary>
		private async Task LoadDataAsync(IArtIdRefVentilLot artLot)
		{
			if(artLot == null)
				throw new ArgumentNullException(nameof(artLot));

			var result = await _proxy.GetArticleByIdAsync(artLot.IdArticle);
			_localStore.Reset();
			_mapper.Map(result, _localStore);
			_mapper.Map(artLot, _localStore);
			MapArticle(result);
			CalculateProps();
			await LoadArtInfoStock();
		}

		/// <summary>
		/// Unlike LoadDataAsync, the store is not reset, so the ventilation and serial lot already
		/// chosen are kept while the article data is refreshed.
		/// </summary>
		private async Task ReloadDataAsync()
		{
			ArticleInfo result = await _proxy.GetArticleByIdAsync(_localStore.IdArticle);
			_mapper.Map(result, _localStore);
			MapArticle(result);

			CalculateProps();
			await LoadArtInfoStock();
		}

		private void MapArticle(ArticleInfo articleInfo)
		{
			const int qty = 1;
			// A null result maps a blank ArticleInfo, so the displayed fields take its default
			// values.
			_mapper.Map(articleInfo ?? new ArticleInfo(), this);
			// Qu starts at 1 only for an article reached by scan. For example, scan "X" gives
			// _oldBarCode "X" and Qu 1, while a typed search gives an empty _oldBarCode and Qu
			// null.
			Qu = (articleInfo == null || string.IsNullOrEmpty(_oldBarCode)) ? null : (decimal?)qty;
		}

		private void CalculateProps()
		{
			Title = _localStore.RefArticle;
			// HasArticle is derived from the store alone, so a reset or empty store disables the
			// commands that observe it.
			HasArticle = _localStore.IdArticle != Guid.Empty;
			// A ventilated article with an empty CodeVentil1 counts as missing its ventilation and
			// is not valid for Next.
			VentilIsMissing = IsVentil && string.IsNullOrEmpty(_localStore.CodeVentil1);
			HasValidArticle = HasArticle && !VentilIsMissing;
			LibelleAndVentilText = _localStore.LibelleAndVentilText;
			SerialLotText = _localStore.SerialLotText;
		}

		private async Task LoadArtInfoStock()
		{
			// The stock list is filtered by the ventilation and serial lot currently held in the
			// store, so it is reloaded after every change to them.
			var ventilation = _mapper.Map<Ventilation>(_localStore);
			var serLot = _mapper.Map<SerialLot>(_localStore);
			StockCasierQuList = await _proxy.GetStockCasierQuListAsync(_localStore.IdArticle, ventilation, serLot, true);
		}

		#endregion
	}
}
