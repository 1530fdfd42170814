/*
 * A reusable content view whose XAML is compiled at build time; its code-behind only loads that
 * markup.
 */
using AutoMapper;
using Newtonsoft.Json;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.ComponentModel.DataAnnotations;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib.UI;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSerialLotView : ContentView
    {
        public EditSerialLotView()
        {
            // Builds the controls declared in the paired XAML, so named elements exist only after
            // this call.
            InitializeComponent();
        }
    }
}
