// Stand-in for Prism.Forms: BindableBase and the view-model locator (AutowireViewModel).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName)) return false;
            onChanged?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>Maps views to their view models (filled by RegisterForNavigation / RegisterDialog).</summary>
    public static class ViewModelLocationProvider
    {
        static readonly Dictionary<Type, Type> Map = new Dictionary<Type, Type>();

        public static void Register(Type viewType, Type viewModelType) => Map[viewType] = viewModelType;

        public static Type GetViewModelType(Type viewType) => Map.TryGetValue(viewType, out var vm) ? vm : null;
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only views registered through RegisterForNavigation or RegisterDialog get a view
            // model here; Prism falls back to a naming convention for views that were not
            // registered.
            var viewModelType = ViewModelLocationProvider.GetViewModelType(bindable.GetType());
            if ((newValue as bool?) == true && viewModelType != null)
                bindable.BindingContext = ContainerLocator.Container.Resolve(viewModelType);
        }
    }
}
