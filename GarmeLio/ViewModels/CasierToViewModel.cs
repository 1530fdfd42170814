/*
 * Destination-locker screen: its choice lives in LocalStore.StockCasierTo, is checked against the
 * source held in LocalStore, and moving on leads to the confirmation screen.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using GarmeLio.Models;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

namespace GarmeLio.ViewModels
{
    public class CasierToViewModel: CasierBaseViewModel
    {
        public CasierToViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            LocalStore localStore, IProxy proxy, IMapper mapper) : base(navigationService, pageDialogService, localStore, proxy, mapper)
        {
            Title = Properties.Resources.DestinationLocker;
        }

        protected override void SetCasier(IStockCasier casier)
        {
            LocalStore.StockCasierTo = casier;
        }

        protected override void OnMapData()

        {
            // Null-conditional so a cleared destination shows empty codes and MapData then sets
            // HasCasier to false.
            CodeStock = LocalStore.StockCasierTo?.CodeStock;
            CodeCasier = LocalStore.StockCasierTo?.CodeCasier;
        }

        /// <summary>
        /// Example: source A/01 and candidate A/01 give true and the choice is refused. With no
        /// source casier, only a null candidate counts as equal, and CodeStock is not compared in
        /// that case.
        /// </summary>
        protected override bool CasierEqualsOther(IStockCasier casier)
        {
            if (LocalStore.CodeCasier == null || casier == null)
                return LocalStore.CodeCasier == null && casier == null;

            return casier.CodeStock == LocalStore.CodeStock && casier.CodeCasier == LocalStore.CodeCasier;
        }

        protected override Task NavigateToNextPage()
        {
            return NavigationService.Navigate2Async(ViewNames.Confirmation);
        }
    }
}
