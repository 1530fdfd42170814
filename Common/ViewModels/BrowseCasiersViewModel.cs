/*
 * Lets the user pick a locker from a list that arrives either ready-made or as a pending task,
 * filter it by words, and return the chosen item. OnNavigatedTo fills both the kept source list
 * and the bound Casiers. FilterCommand always works from that source, and SelectCasierCommand
 * sends the item back with this page named as "Source". Each command reports its exceptions in an
 * alert.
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
using System.Threading.Tasks;
using System.Windows.Input;

#pragma warning disable CS1998

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class BrowseCasiersViewModel : ViewModelBase
    {
        private IList<CasierListItem> _casiers;
        /// <summary>
        /// Unfiltered list from navigation; Casiers is either this same list or a filtered copy of
        /// it.
        /// </summary>
        private IList<CasierListItem> _sourceCasiers;

        public IList<CasierListItem> Casiers
        {
            get => _casiers;
            set => SetProperty(ref _casiers, value);
        }
        
        public BrowseCasiersViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Resources.SelectLocker;
        }

        ICommand _filterCommand;
        public ICommand FilterCommand => _filterCommand ?? (_filterCommand = new DelegateCommand<string>(ExecuteFilterCommand));

        async void ExecuteFilterCommand(string search)
        {
            try
            {
                if (!string.IsNullOrEmpty(search))
                {
                    // Words are split on spaces and combined as AND. For "A1 B", an item needs a
                    // CodeStock or CodeCasier starting with "A1", and also one starting with "B",
                    // compared case-insensitively in the current culture.
                    string[] tokens = search.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var query = _sourceCasiers.AsQueryable();
                    foreach (var token in tokens)
                    {
                        query = query.Where(c =>
                            c.CodeStock.StartsWith(token.Trim(), true, null) ||
                            c.CodeCasier.StartsWith(token.Trim(), true, null));
                    }
                    Casiers = query.ToList();
                }
                else
                {
                    // A null or empty search shows the source list again.
                    Casiers = _sourceCasiers;
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }

        ICommand _selectCasierCommand;
        public ICommand SelectCasierCommand => _selectCasierCommand ?? (_selectCasierCommand = new DelegateCommand<CasierListItem>(ExecuteSelectCasierCommand));

        async void ExecuteSelectCasierCommand(CasierListItem selectedCasier)
        {
            try
            {
                if (selectedCasier != null)
                {
                    // The whole list item goes back under "CasierKey", with "Source" telling the
                    // caller which picker answered.
                    var navigationParams = new NavigationParameters
                    {
                        { "Source", ViewNames.BrowseCasiers },
                        { "CasierKey", selectedCasier }
                    };
                    await NavigationService.GoBackAsync(navigationParams);
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // "Action" is checked first. Its task is awaited here, so a slow load runs inside
                // the RunningCursor scope and a failed task surfaces as an alert.
                if (parameters.ContainsKey("Action"))
                {
                    var action = parameters.GetValue<Task<IList<CasierListItem>>>("Action");
                    using (new RunningCursor(this))
                    {
                        _sourceCasiers = await action;
                        Casiers = _sourceCasiers;
                    }
                }
                else if (parameters.ContainsKey("Casiers"))
                {
                    // A ready list under "Casiers" is used directly; with neither key, both lists
                    // stay as they were.
                    var casiers = parameters.GetValue<IList<CasierListItem>>("Casiers");
                    _sourceCasiers = casiers;
                    Casiers = casiers;
                }
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(null, UserNotification.GetExceptionMessage(ex), Resources.Ok);
            }
        }
    }
}
