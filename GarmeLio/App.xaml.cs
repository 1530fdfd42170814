/*
 * A Prism application that uses the DryIoc container and configures the app's pages, dialogs and
 * shared services. Prism calls RegisterTypes before OnInitialized, so every service resolved at
 * startup has already been registered. RegisterTypes maps each page to its view model under a
 * navigation key, registers three dialogs under the common library's names, registers the shared
 * services as singletons, and builds a single AutoMapper instance. OnInitialized stores the app
 * name and version in the shared app context, loads the XAML, runs the common startup and then
 * opens the start page.
 */
using AutoMapper;
using GarmeLio.Models;
using GarmeLio.Profiles;
using GarmeLio.ViewModels;
using GarmeLio.Views;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Profiles;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Views;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using Prism;
using Prism.Ioc;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace GarmeLio
{
    public partial class App : global::Prism.DryIoc.PrismApplication {
        /// <summary>
        /// Created together with the App; its OnInitialized runs only after this app's XAML has
        /// been loaded.
        /// </summary>
        private readonly SOLRELIO.GalreVik.Mobile.Common.Startup _commonStartup = new SOLRELIO.GalreVik.Mobile.Common.Startup();

        public App(IPlatformInitializer initializer) : base(initializer) {
        }

        protected override async void OnInitialized() {
            var appInfo = Container.Resolve<IAppInfo>();
            // IMyAppContext is a singleton, so the name and version set here are seen by every
            // later consumer.
            var appContext = Container.Resolve<IMyAppContext>();
            appContext.AppName = appInfo.Name;
            appContext.AppVersion = appInfo.VersionString;

            // Loads the application's XAML resources before the common startup runs and the first
            // page is created.
            InitializeComponent();

            _commonStartup.OnInitialized();

            await NavigationService.Navigate2AbsAsync(ViewNames.Start);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry) {
            // Registered without a key, so navigation refers to it by its type name,
            // NavigationPage.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<StartPage, StartViewModel>(ViewNames.Start);
            containerRegistry.RegisterForNavigation<ErrorPage>(ViewNames.Error);
            containerRegistry.RegisterForNavigation<LoginPage, LoginViewModel>(ViewNames.Login);
            containerRegistry.RegisterForNavigation<AppSettingsPage, AppSettingsViewModel>(ViewNames.AppSettings);
            containerRegistry.RegisterForNavigation<HomePage, HomeViewModel>(ViewNames.Home);
            containerRegistry.RegisterForNavigation<ArticlePage, ArticleViewModel>(ViewNames.Article);
            containerRegistry.RegisterForNavigation<BrowseArticlesPage, BrowseArticlesViewModel>(ViewNames.BrowseArticles);
            containerRegistry.RegisterForNavigation<CasierFromPage, CasierFromViewModel>(ViewNames.CasierFrom);
            containerRegistry.RegisterForNavigation<CasierToPage, CasierToViewModel>(ViewNames.CasierTo);
            containerRegistry.RegisterForNavigation<BrowseCasiersPage, BrowseCasiersViewModel>(ViewNames.BrowseCasiers);
            containerRegistry.RegisterForNavigation<ConfirmationPage, ConfirmationViewModel>(ViewNames.Confirmation);
            containerRegistry.RegisterForNavigation<ChangeArticleStockPage, ChangeArticleStockViewModel>(ViewNames.ChangeArticleStock);
            containerRegistry.RegisterForNavigation<AssociateCodeBarPage, AssociateCodeBarViewModel>(ViewNames.AssociateCodeBar);
            containerRegistry.RegisterForNavigation<CreateArticlePage, CreateArticleViewModel>(ViewNames.CreateArticle);
            // No key is given, so this page is reached by its class name rather than by a
            // ViewNames constant.
            containerRegistry.RegisterForNavigation<BrowseArtVentilsPage, BrowseArtVentilsViewModel>();

            // Dialogs use the common library's ViewNames, not this app's ViewNames class.
            containerRegistry.RegisterDialog<ElementVentilPickerView, ElementVentilPickerViewModel>(SOLRELIO.GalreVik.Mobile.Common.ViewNames.ElementVentilPicker);
            containerRegistry.RegisterDialog<EditVentilView, EditVentilViewModel>(SOLRELIO.GalreVik.Mobile.Common.ViewNames.EditVentil);
            containerRegistry.RegisterDialog<EditSerialLotView, EditSerialLotViewModel>(SOLRELIO.GalreVik.Mobile.Common.ViewNames.EditSerialLot);

            // Each singleton is created once; Proxy takes AppSettings, IMyAppContext and IMapper
            // through its constructor from these registrations.
            containerRegistry.RegisterSingleton<AppSettings>();
            containerRegistry.RegisterSingleton<IMyAppContext, MyAppContext>();
            containerRegistry.RegisterSingleton<IProxy, Proxy>();
            containerRegistry.RegisterSingleton<ISignInService, SignInService>();
            containerRegistry.RegisterSingleton<LocalStore>();
            // The mapper is built once from both profiles in one configuration and registered as a
            // ready instance.
            containerRegistry.RegisterInstance<IMapper>(new MapperConfiguration(cfg => {
                cfg.ShouldMapMethod = method => false; // AutoMapper 10 fails on the LINQ methods of .NET 7 and later
                cfg.AddProfile<MostProfile>();
                cfg.AddProfile<CommonProfile>();
            }).CreateMapper());
        }
    }
}
