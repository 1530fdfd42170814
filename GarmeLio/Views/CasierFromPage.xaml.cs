/*
 * Code-behind that builds a Xamarin.Forms page from its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace GarmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CasierFromPage 
    {
       /// <summary>
       /// InitializeComponent must run first so the XAML-defined controls exist.
       /// </summary>
       public CasierFromPage() { InitializeComponent(); }
    }
}
