// Stand-in for Prism.Forms / Prism.DryIoc.Forms container: the registry hands registrations and
// lifetimes on to Microsoft.Extensions.DependencyInjection; as with DryIoc, a concrete class that
// is not registered is built from its constructor's services.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class ContainerLocator
    {
        public static IContainerProvider Container { get; private set; }

        public static void SetContainerExtension(IContainerExtension container) => Container = container;
    }

    public class ContainerExtension : IContainerExtension
    {
        readonly IServiceCollection _services = new ServiceCollection();
        IServiceProvider _provider;

        public IContainerRegistry RegisterInstance(Type type, object instance) => Add(new ServiceDescriptor(type, instance));

        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(new ServiceDescriptor(from, _ => Construct(to), ServiceLifetime.Singleton));

        IContainerRegistry Add(ServiceDescriptor descriptor)
        {
            // Registering after the first Resolve throws here, since the service provider is built
            // once from the collection; a DryIoc container accepts registrations at any time.
            if (_provider != null) throw new InvalidOperationException("The container is already in use.");
            _services.Add(descriptor);
            return this;
        }

        public object Resolve(Type type)
        {
            _provider ??= _services.BuildServiceProvider();
            return _provider.GetService(type) ?? Construct(type);
        }

        object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider container) => (T)container.Resolve(typeof(T));

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            PageNavigationService.Pages[name ?? typeof(TView).Name] = typeof(TView);
            return registry;
        }

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            return registry.RegisterForNavigation<TView>(name);
        }

        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : View where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            DialogService.Dialogs[name ?? typeof(TView).Name] = typeof(TView);
            return registry;
        }
    }

    /// <summary>XAML resource resolved from the container, e.g. &lt;ioc:ContainerProvider x:TypeArguments="…" /&gt;.</summary>
    public class ContainerProvider<T> : IMarkupExtension<T>
    {
        public T ProvideValue(IServiceProvider serviceProvider) => ContainerLocator.Container.Resolve<T>();

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
