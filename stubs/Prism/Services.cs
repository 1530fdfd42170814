// Stand-in for Prism.Forms services: page dialogs (alert, action sheet) and the dialog service,
// which shows a registered view with its IDialogAware view model as a modal page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => PageNavigationService.CurrentPage.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => PageNavigationService.CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => PageNavigationService.CurrentPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IParameters { }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
        Exception Exception { get; }
    }

    class DialogResult : IDialogResult
    {
        public IDialogParameters Parameters { get; set; }
        public Exception Exception { get; set; }
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        event Action<IDialogParameters> RequestClose;
    }

    public interface IDialogService
    {
        Task<IDialogResult> ShowDialogAsync(string name, IDialogParameters parameters = null);
    }

    /// <summary>Sizes of a dialog relative to the screen (looks only here).</summary>
    public static class DialogLayout
    {
        public static readonly BindableProperty RelativeWidthRequestProperty =
            BindableProperty.CreateAttached("RelativeWidthRequest", typeof(double?), typeof(DialogLayout), null);

        public static readonly BindableProperty RelativeHeightRequestProperty =
            BindableProperty.CreateAttached("RelativeHeightRequest", typeof(double?), typeof(DialogLayout), null);

        public static double? GetRelativeWidthRequest(BindableObject view) => (double?)view.GetValue(RelativeWidthRequestProperty);

        public static void SetRelativeWidthRequest(BindableObject view, double? value) => view.SetValue(RelativeWidthRequestProperty, value);

        public static double? GetRelativeHeightRequest(BindableObject view) => (double?)view.GetValue(RelativeHeightRequestProperty);

        public static void SetRelativeHeightRequest(BindableObject view, double? value) => view.SetValue(RelativeHeightRequestProperty, value);
    }

    public class DialogService : IDialogService
    {
        internal static readonly Dictionary<string, Type> Dialogs = new Dictionary<string, Type>();

        public async Task<IDialogResult> ShowDialogAsync(string name, IDialogParameters parameters = null)
        {
            try
            {
                if (!Dialogs.TryGetValue(name, out var viewType))
                    throw new KeyNotFoundException($"No dialog is registered with the name '{name}'.");
                var view = (View)ContainerLocator.Container.Resolve(viewType);
                view.BindingContext = ContainerLocator.Container.Resolve(ViewModelLocationProvider.GetViewModelType(viewType));
                var aware = (IDialogAware)view.BindingContext;

                var closed = new TaskCompletionSource<IDialogParameters>();
                var page = new DialogPage(() => closed.TrySetResult(null)) { Content = view };
                Action<IDialogParameters> requestClose = p => { if (aware.CanCloseDialog()) closed.TrySetResult(p); };
                aware.RequestClose += requestClose;

                aware.OnDialogOpened(parameters ?? new DialogParameters());
                // The dialog is pushed as a modal page here; Prism places the dialog view over the
                // current page instead.
                await Application.Current.MainPage.Navigation.PushModalAsync(page, false);
                IDialogParameters result;
                using (Dispatcher.BeginUserWait())
                    result = await closed.Task;

                aware.RequestClose -= requestClose;
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
                aware.OnDialogClosed();
                return new DialogResult { Parameters = result ?? new DialogParameters() };
            }
            catch (Exception ex)
            {
                return new DialogResult { Parameters = new DialogParameters(), Exception = ex };
            }
        }

        /// <summary>The modal page a dialog view is shown in; the back key closes it with no parameters.</summary>
        class DialogPage : ContentPage
        {
            readonly Action _cancel;

            public DialogPage(Action cancel) => _cancel = cancel;

            protected override bool OnBackButtonPressed()
            {
                _cancel();
                return true;
            }
        }
    }
}
