/*
 * Source-locker screen: its choice is written to LocalStore.CodeStock and CodeCasier, and moving
 * on leads to the destination screen.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using GarmeLio.Models;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Prism.Common;

namespace GarmeLio.ViewModels
{
    public class CasierFromViewModel: CasierBaseViewModel
    {
        public CasierFromViewModel(INavigationService navigationService, IPageDialogService dialogService,
            LocalStore localStore, IProxy proxy, IMapper mapper) : base(navigationService, dialogService, localStore, proxy, mapper)
        {
            Title = Properties.Resources.SourceLocker;
        }

        /// <summary>
        /// Any change of source, including clearing it, also drops StockCasierTo, so a destination
        /// chosen against an older source cannot remain.
        /// </summary>
        protected override void SetCasier(IStockCasier casier)
        {
            LocalStore.CodeStock = casier?.CodeStock;
            LocalStore.CodeCasier = casier?.CodeCasier;
            LocalStore.StockCasierTo = null;
        }

        protected override void OnMapData()
        {
            CodeStock = LocalStore.CodeStock;
            CodeCasier = LocalStore.CodeCasier;
        }

        /// <summary>
        /// No source is refused here; only the destination screen compares against the other side.
        /// </summary>
        protected override bool CasierEqualsOther(IStockCasier casier)
        {
            return false;
        }

        protected override Task NavigateToNextPage()
        {
            return NavigationService.Navigate2Async(ViewNames.CasierTo);
        }
    }
}
