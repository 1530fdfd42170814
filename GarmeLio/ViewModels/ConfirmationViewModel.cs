/*
 * Final step of a casier-to-casier move: shows the article, source and destination casiers and the
 * quantity, then performs the move. OnNavigatedTo loads article info and LocalStore values onto
 * the view model, formats the source from LocalStore.CodeStock/CodeCasier and the destination from
 * LocalStore.StockCasierTo. ConfirmCommand sends the move to the proxy, resets LocalStore and
 * starts over at the article page.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using GarmeLio.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Windows.Input;

namespace GarmeLio.ViewModels
{
    public class ConfirmationViewModel: ViewModelBase
    {
        private string _stockCasierFrom;
        public string StockCasierFrom
        {
            get => _stockCasierFrom;
            private set => SetProperty(ref _stockCasierFrom, value);
        }
        

        private string _stockCasierTo;
        public string StockCasierTo
        {
            get => _stockCasierTo;
            private set => SetProperty(ref _stockCasierTo, value);
        }
        
        private string _imageArticle;
        public string ImageArticle
        {
            get => _imageArticle;
            private set => SetProperty(ref _imageArticle, value);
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

        private string _references;
        public string References
        {
            get => _references;
            private set => SetProperty(ref _references, value);
        }


        /// <summary>
        /// Not assigned directly anywhere in this class; it is the quantity handed to MoveArtLot on
        /// confirm.
        /// </summary>
        private decimal _qu;
        public decimal Qu     
        {
            get => _qu;
            private set => SetProperty(ref _qu, value);
        }

        private readonly LocalStore _localStore;
        private readonly Proxy _proxy;
        private readonly IMapper _mapper;

        public ConfirmationViewModel(INavigationService navigationService, IPageDialogService pageDialogService, LocalStore localStore, IProxy proxy, IMapper mapper)
            : base(navigationService, pageDialogService)
        {
            _localStore = localStore;
            _proxy = (Proxy)proxy;
            _mapper = mapper;
            Title = Properties.Resources.Confirmation;
        }

        private ICommand _confirmCommand;
        public ICommand ConfirmCommand => _confirmCommand ??=
            new DelegateCommand(ExecuteConfirmCommand);

        /// <summary>
        /// CanNavigate stops a double tap from sending the move twice while the first call is
        /// pending.
        /// </summary>
        async void ExecuteConfirmCommand()
        {
            if (!CanNavigate)
                return;

            CanNavigate = false;
            Message = null;

            try
            {
                using (new RunningCursor(this))
                {
                    // LocalStore itself is passed as the source; StockCasierTo is the destination
                    // chosen on the previous screen.
                    await _proxy.MoveArtLot(_localStore, _localStore.StockCasierTo, Qu);
                    // Reset runs only after MoveArtLot succeeds, so on failure the selections
                    // remain and the user can confirm again.
                    _localStore.Reset();

                    // The flow restarts at HomePage/ArticlePage as a new root, with CanNavigate
                    // left false on this page.
                    await NavigationService.Navigate2NewRootAsync("HomePage/ArticlePage");
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Message = null;

            try
            {
                var articleInfo = await _proxy.GetArticleByIdAsync(_localStore.IdArticle);
                _mapper.Map(articleInfo, this);
                // LocalStore is mapped after the article info, so its values win wherever both set
                // the same property.
                _mapper.Map(_localStore, this);

                // FormatHelper.CasierText combines a stock code and a casier code into one display
                // string for each side.
                StockCasierFrom = FormatHelper.CasierText(_localStore.CodeStock, _localStore.CodeCasier);
                StockCasierTo = FormatHelper.CasierText(_localStore.StockCasierTo.CodeStock, _localStore.StockCasierTo?.CodeCasier);
                LibelleAndVentilText = _localStore.LibelleAndVentilText;
                SerialLotText = _localStore.SerialLotText;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }
    }
}
