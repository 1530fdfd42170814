/*
 * Enables the scanner service registered with Xamarin.Forms DependencyService at startup, skipping
 * the call when Get finds none and returns null.
 */
using Xamarin.Forms;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public class Startup
    {
        public void OnInitialized()
        {
            DependencyService.Get<IScannerService>()?.Enable();
        }
    }
}
