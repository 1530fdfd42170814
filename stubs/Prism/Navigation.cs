// Stand-in for Prism.Forms navigation: the interfaces view models implement, NavigationParameters,
// and the page navigation service (relative, deep and absolute uris, GoBack, lifecycle calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New }

    public interface INavigationParameters : IParameters { }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public NavigationParameters() { }

        public NavigationParameters(string query) : base(query) { }
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface IInitialize { void Initialize(INavigationParameters parameters); }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware { }

    public interface IDestructible { void Destroy(); }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
    }

    /// <summary>Navigates the application's pages by their registered names.</summary>
    public class PageNavigationService : INavigationService
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        static Application App => Application.Current;

        /// <summary>The page on screen: the top modal page, else the main page (or its navigation page's current page).</summary>
        internal static Page CurrentPage
        {
            get
            {
                var modal = App.MainPage?.Navigation.ModalStack.LastOrDefault();
                var page = modal ?? App.MainPage;
                // Only NavigationPage is looked into here; Prism also finds the current page
                // inside tabbed and master-detail pages.
                return page is NavigationPage nav ? nav.CurrentPage : page;
            }
        }

        /// <summary>
        /// The animated argument is ignored and every push here runs without animation, unlike
        /// Prism, which passes it on.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var segments = name.Split('/');
                if (name.StartsWith("/")) await NavigateAbsolute(segments.Skip(1).ToList(), parameters);
                else
                {
                    foreach (var segment in segments)
                        await Push(segment, parameters, useModalNavigation == true);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            try
            {
                var from = CurrentPage;
                var modals = App.MainPage.Navigation.ModalStack;
                // A modal NavigationPage is popped whole here even when it holds several pages;
                // Prism goes back within it first.
                if (modals.Count > 0) await App.MainPage.Navigation.PopModalAsync();
                else if (App.MainPage is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1) await nav.PopAsync();
                else throw new InvalidOperationException("Nothing to go back to.");
                WentBack(from, parameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        async Task NavigateAbsolute(List<string> segments, INavigationParameters parameters)
        {
            var oldPages = AllPages().ToList();
            var from = CurrentPage;
            // The registered NavigationPage type itself is never built: a plain NavigationPage
            // wraps the next segment's page, where Prism resolves the registered type.
            var inNavigationPage = Pages.TryGetValue(segments[0], out var first) && typeof(NavigationPage).IsAssignableFrom(first);
            var created = new List<(Page Page, INavigationParameters Parameters)>();
            foreach (var segment in segments.Skip(inNavigationPage ? 1 : 0))
            {
                var (page, segmentParameters) = Create(segment, parameters);
                Initialize(page, segmentParameters);
                created.Add((page, segmentParameters));
            }
            OnNavigatedFrom(from, parameters);
            var nav = inNavigationPage ? CreateNavigationPage(created[0].Page) : null;
            App.MainPage = nav ?? created[0].Page;
            foreach (var (page, _) in created.Skip(1))
            {
                if (nav != null) await nav.PushAsync(page, false);
                else await App.MainPage.Navigation.PushModalAsync(page, false);
            }
            foreach (var (page, segmentParameters) in created) OnNavigatedTo(page, segmentParameters);
            foreach (var page in oldPages) Destroy(page);
        }

        async Task Push(string segment, INavigationParameters parameters, bool modal)
        {
            var from = CurrentPage;
            var (page, segmentParameters) = Create(segment, parameters);
            Initialize(page, segmentParameters);
            if (!modal && App.MainPage.Navigation.ModalStack.Count == 0 && App.MainPage is NavigationPage nav) await nav.PushAsync(page, false);
            else await App.MainPage.Navigation.PushModalAsync(page, false);
            OnNavigatedFrom(from, segmentParameters);
            OnNavigatedTo(page, segmentParameters);
        }

        (Page, INavigationParameters) Create(string segment, INavigationParameters parameters)
        {
            var query = segment.IndexOf('?');
            var name = query < 0 ? segment : segment.Substring(0, query);
            if (!Pages.TryGetValue(name, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation with the name '{name}'.");
            var segmentParameters = new NavigationParameters(query < 0 ? null : segment.Substring(query + 1));
            if (parameters != null)
                foreach (var p in parameters) segmentParameters.Add(p.Key, p.Value);
            var page = (Page)ContainerLocator.Container.Resolve(type);
            page.Appearing += (s, e) => (page.BindingContext as IPageLifecycleAware)?.OnAppearing();
            page.Disappearing += (s, e) => (page.BindingContext as IPageLifecycleAware)?.OnDisappearing();
            return (page, segmentParameters);
        }

        NavigationPage CreateNavigationPage(Page root)
        {
            var nav = new NavigationPage(root);
            nav.Popped += (s, e) => WentBack(e.Page, null); // the back key
            return nav;
        }

        /// <summary>Lifecycle after a page was popped, by GoBackAsync or by the back key.</summary>
        internal void WentBack(Page from, INavigationParameters parameters)
        {
            var back = new NavigationParameters { Mode = NavigationMode.Back };
            if (parameters != null)
                foreach (var p in parameters) back.Add(p.Key, p.Value);
            OnNavigatedFrom(from, back);
            OnNavigatedTo(CurrentPage, back);
            Destroy(from);
        }

        static IEnumerable<Page> AllPages()
        {
            var main = App.MainPage;
            if (main == null) yield break;
            foreach (var page in main.Navigation.ModalStack) yield return page;
            if (main is NavigationPage nav)
                foreach (var page in nav.Navigation.NavigationStack) yield return page;
            else yield return main;
        }

        /// <summary>
        /// These lifecycle calls, like the IPageLifecycleAware ones hooked in Create, reach only
        /// the page's BindingContext here; Prism also calls them on the page itself when it
        /// implements the interface.
        /// </summary>
        static void Initialize(Page page, INavigationParameters parameters) => (page?.BindingContext as IInitialize)?.Initialize(parameters);

        static void OnNavigatedFrom(Page page, INavigationParameters parameters) => (page?.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);

        static void OnNavigatedTo(Page page, INavigationParameters parameters) => (page?.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters);

        static void Destroy(Page page) => (page?.BindingContext as IDestructible)?.Destroy();
    }
}

namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
