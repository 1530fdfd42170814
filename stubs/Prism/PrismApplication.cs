// Stand-in for Prism.DryIoc.Forms' PrismApplication: builds the container, runs the platform's
// and the app's RegisterTypes, then OnInitialized; the back key's pops go through navigation.
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Ioc")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Services.Dialogs")]

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer platformInitializer)
        {
            var container = new ContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            var navigation = new PageNavigationService();
            // A single navigation service instance answers every resolve here; Prism gives each
            // page its own navigation service.
            container.RegisterInstance<INavigationService>(navigation);
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.RegisterSingleton<IDialogService, DialogService>();
            ModalPopped += (s, e) => navigation.WentBack(e.Modal, null); // the back key

            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        public IContainerProvider Container => ContainerLocator.Container;

        protected INavigationService NavigationService => Container.Resolve<INavigationService>();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
