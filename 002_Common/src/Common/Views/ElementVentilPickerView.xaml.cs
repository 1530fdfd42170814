using SOLRELIO.GalreVik.Mobile.Common.Models;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class ElementVentilPickerView : ContentView
    {
        public ElementVentilPickerView()
        {
            InitializeComponent();
        }
    }
}
