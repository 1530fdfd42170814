/*
 * Lets the user pick an article from a list handed over by the previous page, narrow it with typed
 * words, and send the choice back. OnNavigatedTo stores the incoming list twice: once as the fixed
 * source and once as the bound Articles. FilterCommand always rebuilds Articles from that source,
 * so filters never stack on one another. SelectArticleCommand returns only the chosen item's Id.
 * Each command catches its own exceptions and shows them in an alert.
 */
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1998

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class BrowseArtVentilsViewModel : ViewModelBase
    {
        private IEnumerable<ArtVentilListItem> _articles;
        /// <summary>
        /// Full list received on navigation; filtering reads from it and never changes it.
        /// </summary>
        private IEnumerable<ArtVentilListItem> _sourceArticles;

        public IEnumerable<ArtVentilListItem> Articles
        {
            get => _articles;
            set => SetProperty(ref _articles, value);
        }
        
        public BrowseArtVentilsViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Resources.SelectArticle;
        }

        DelegateCommand<string> _filterCommand;
        public DelegateCommand<string> FilterCommand => _filterCommand ?? (_filterCommand = new DelegateCommand<string>(ExecuteFilterCommand));

        async void ExecuteFilterCommand(string search)
        {
            try
            {
                if (!string.IsNullOrEmpty(search))
                {
                    // Each space-separated word adds one more Where, so an item must match every
                    // word: for "ab 12" it must match "ab" and also "12", each in any of the
                    // fields below.
                    string[] tokens = search.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var query = _sourceArticles.AsQueryable();
                    foreach (var token in tokens)
                    {
                        // The word is lowercased to compare with lowercased fields, while
                        // RefArticle alone uses StartsWith with ignoreCase true and the current
                        // culture. Codes are prefix matches after removing spaces, and the label
                        // is a substring match. A null field throws, and the error ends up in the
                        // alert.
                        string formatedToken = token.Trim().ToLower().Replace(" ", string.Empty);
                        query = query.Where(c =>
                            c.RefArticle.StartsWith(formatedToken, true, null) ||
                            c.CodeVentil1.ToLower().Replace(" ", string.Empty).StartsWith(formatedToken) ||
                            c.CodeVentil2.ToLower().Replace(" ", string.Empty).StartsWith(formatedToken) ||
                            c.CodeVentil3.ToLower().Replace(" ", string.Empty).StartsWith(formatedToken) ||
                            c.Libelle.ToLower().Replace(" ", string.Empty).Contains(formatedToken));
                    }
                    // ToList runs the query once, so the view receives a finished list rather than
                    // a deferred query.
                    Articles = query.ToList();
                }
                else
                {
                    // A null or empty search shows the whole source list again.
                    Articles = _sourceArticles;
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }

        DelegateCommand<ArtVentilListItem> _selectArticleCommand;
        public DelegateCommand<ArtVentilListItem> SelectArticleCommand => _selectArticleCommand ?? (_selectArticleCommand = new DelegateCommand<ArtVentilListItem>(ExecuteSelectArticleCommand));

        async void ExecuteSelectArticleCommand(ArtVentilListItem selectedItem)
        {
            try
            {
                if (selectedItem != null)
                {
                    // The caller receives only the Id, under "SelectedItemId"; a null selection
                    // does nothing.
                    var navigationParams = new NavigationParameters{{ "SelectedItemId", selectedItem.Id }};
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
                // There is no navigation-mode check here, so any arrival carrying "Articles"
                // replaces both the source and the shown list.
                if (parameters.ContainsKey("Articles"))
                {
                    var articles = parameters.GetValue<IEnumerable<ArtVentilListItem>>("Articles");
                    _sourceArticles = articles;
                    Articles = articles;
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }
    }
}
