using SOLRELIO.GalreVik.Mobile.Common.Vmmv.Navigation;
using Prism;

namespace GarmeLio
{
    public partial class App : global::Prism.DryIoc.PrismApplication {
        private readonly SOLRELIO.GalreVik.Mobile.Common.Startup _commonStartup = new SOLRELIO.GalreVik.Mobile.Common.Startup();

        public App(IPlatformInitializer initializer) : base(initializer) {
        }

        protected override async void OnInitialized() {
            InitializeComponent();

            _commonStartup.OnInitialized();

            await NavigationService.Navigate2AbsAsync("StartPage");
        }
    }
}
