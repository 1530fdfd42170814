/*
 * Lets the user pick an article, either from a fixed list passed in or from pages fetched from the
 * proxy as the list scrolls, and returns it to the previous page. On first arrival, OnNavigatedTo
 * chooses an IBrowseArticlesBehavior and reads the options. FilterCommand and EndReachedCommand
 * then ask that behavior for a fresh list or a further batch, filling the single Articles
 * collection in place. Depending on GetVentilSerLot, selecting returns either the list item itself
 * or lot data built by ArticleVentilController from the full article.
 */
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.Sys.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

#pragma warning disable CS1998

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class BrowseArticlesViewModel : ViewModelBase
    {
        private string _search;
        private int _infiniteListThreshold;
		private readonly ArticleVentilController _articleVentilController;
        private readonly AppSettings _appSettings;
        private readonly ProxyBase _proxy;
        private IStockCasier _stockCasier;
        private bool _getVentilSerLot;
        private bool _withNegatives;
        private object _customData;
        private IBrowseArticlesBehavior _behavior;

        /// <summary>
        /// Static, so end-of-list loads are serialized across every instance of this view model; a
        /// second scroll event cannot read the same Count before the first batch is added.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public string Search
        {
            get => _search;
            set => SetProperty(ref _search, value);
        }

        public int InfiniteListThreshold
        {
            get => _infiniteListThreshold;
            set => SetProperty(ref _infiniteListThreshold, value);
        }

        /// <summary>
        /// Created once and then filled through ReplaceRange and AddRange, so the bound collection
        /// instance never changes.
        /// </summary>
        public RangeObservableCollection<ArticleListItem> Articles { get; }

        public BrowseArticlesViewModel(INavigationService navigationService, IPageDialogService dialogService, ArticleVentilController articleVentilController, AppSettings appSettings, IProxy proxy)
            : base(navigationService, dialogService)
        {
            Title = Resources.SelectArticle;
            Articles = new RangeObservableCollection<ArticleListItem>();
			_articleVentilController = articleVentilController;
            _appSettings = appSettings;
            // An IProxy that is not a ProxyBase makes this cast throw.
            _proxy = (ProxyBase)proxy;
        }

        DelegateCommand<string> _filterCommand;
        public DelegateCommand<string> FilterCommand => _filterCommand ?? (_filterCommand = new DelegateCommand<string>(ExecuteFilterCommand));

        async void ExecuteFilterCommand(string search)
        {
            try
            {
                // Restores the threshold, because EndReachedCommand sets it to -1 once a load
                // returns nothing.
                InfiniteListThreshold = _appSettings.InfiniteListThreshold;

                // _behavior is set in OnNavigatedTo; a null result leaves the current list as it
                // is.
                var articles = await _behavior.GetList(search);
                if (articles != null) Articles.ReplaceRange(articles);
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }

        ICommand _endReachedCommand;
        public ICommand EndReachedCommand => _endReachedCommand ?? (_endReachedCommand = new DelegateCommand(ExecuteEndReachedCommand));

        async void ExecuteEndReachedCommand()
        {
            await _semaphore.WaitAsync();
            try
            {
                // The number of items already shown is passed to the behavior: with 40 items
                // displayed, this calls GetMore(40).
                var articles = await _behavior.GetMore(Articles.Count);
                // A null or empty batch adds nothing and sets the threshold to -1; the next filter
                // restores the configured value.
                if (articles == null || articles.Count == 0) InfiniteListThreshold = -1;
                else Articles.AddRange(articles);
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        ICommand _selectArticleCommand;
        public ICommand SelectArticleCommand => _selectArticleCommand ?? (_selectArticleCommand = new DelegateCommand<ArticleListItem>(ExecuteSelectArticleCommand));

        async void ExecuteSelectArticleCommand(ArticleListItem selectedArticle)
        {
            try
            {
                if (selectedArticle != null)
                {
                    var navigationParams = new NavigationParameters{{ "Source", ViewNames.BrowseArticles }};
                    // With GetVentilSerLot, the full article is fetched by Id, and
                    // ArticleVentilController builds lot data using the received StockCasier and
                    // WithNegatives flag. The caller then gets "ArticleLot" instead of
                    // "ArticleKey".
                    if (_getVentilSerLot)
                    {
                        var artInfo = await _proxy.GetArticleByIdAsync(selectedArticle.Id);
                        var artVentilLot = await _articleVentilController.GetArtLotDialogs(artInfo, _stockCasier, _withNegatives);
                        navigationParams.Add("ArticleLot", artVentilLot);
                    }
                    else
                    {
                        navigationParams.Add("ArticleKey", selectedArticle);
                    }
                    // CustomData received on arrival is handed back unchanged along with the
                    // result.
                    if (_customData != null) navigationParams.Add("CustomData", _customData);
                    await NavigationService.GoBackAsync(navigationParams);
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // Only a New navigation sets things up; coming back to this page keeps the
                // behavior, options and list already loaded.
                if (parameters.GetNavigationMode() == NavigationMode.New)
                {
                    using (new RunningCursor(this))
                    {
                        Search = null;

                        if (parameters.ContainsKey("Articles"))
                        {
                            var fixedArticles = parameters.GetValue<IList<ArticleListItem>>("Articles");
                            // A passed "Articles" list is browsed as is; otherwise pages are
                            // fetched from the proxy by search, skip and take, using the
                            // configured page size.
                            _behavior = new BrowseArticlesFixedListBehavior(fixedArticles);
                        }
                        else
                        {
                            _behavior = new BrowseArticlesInfiniteListBehavior(async (search, skip, take) => await _proxy.GetArticlesAsync(search, skip, take, false, false, true), _appSettings.InfiniteListPageSize);
                        }
                        // Keys that are absent leave these at their default values; for example,
                        // GetVentilSerLot is then false and no CustomData is sent back.
                        parameters.TryGetValue("StockCasier", out _stockCasier);
                        parameters.TryGetValue("GetVentilSerLot", out _getVentilSerLot);
                        parameters.TryGetValue("WithNegatives", out _withNegatives);
                        parameters.TryGetValue("CustomData", out _customData);

                        // The first load uses a null search, which asks the behavior for the
                        // unfiltered list.
                        var articles = await _behavior.GetList(null);
                        if (articles != null) Articles.ReplaceRange(articles);
                    }
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }
    }
}
