// Stand-in for Xamarin.Forms: pages, navigation (NavigationPage, modal stack), alerts and action sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) => Page = page;
        public Page Page { get; }
    }

    public class ModalEventArgs : EventArgs
    {
        public ModalEventArgs(Page modal) => Modal = modal;
        public Page Modal { get; }
    }

    public class ModalPushedEventArgs : ModalEventArgs { public ModalPushedEventArgs(Page modal) : base(modal) { } }
    public class ModalPoppedEventArgs : ModalEventArgs { public ModalPoppedEventArgs(Page modal) : base(modal) { } }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));

        bool _hasAppeared;

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(t => t.Parent = this, t => t.Parent = null);
            Navigation = new PageNavigation(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }
        public INavigation Navigation { get; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        // the phone's back key; true when the page handled it
        protected virtual bool OnBackButtonPressed() => false;

        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await AlertRequest.Show(title, message, new[] { accept, cancel });
            return accept != null && answer == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => AlertRequest.Show(title, null, buttons.Append(destruction).Append(cancel));

        internal override IEnumerable<Element> ChildElements() => ToolbarItems;
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
            propertyChanged: (b, o, n) => Layout.Reparent((Element)b, o, n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> ChildElements()
            => Content == null ? base.ChildElements() : base.ChildElements().Prepend(Content);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) => Push(root);

        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        internal IReadOnlyList<Page> Stack => _stack;

        public event EventHandler<NavigationEventArgs> Pushed;
        // raised when the back key pops a page (pops asked by code do not raise it)
        public event EventHandler<NavigationEventArgs> Popped;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The stub ignores animated, and the returned task is already complete. Xamarin.Forms uses
        /// the flag to animate the transition.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            Push(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        /// <summary>
        /// No event is raised here, unlike Xamarin.Forms, which raises Popped for PopAsync as well.
        /// With only the root page left, the result is null and the stack stays as it is.
        /// </summary>
        public Task<Page> PopAsync(bool animated) => Task.FromResult(_stack.Count > 1 ? Remove(CurrentPage) : null);

        public Task PopToRootAsync() => PopToRootAsync(true);

        /// <summary>
        /// This stub has no PoppedToRoot event, which Xamarin.Forms raises after this call.
        /// </summary>
        public Task PopToRootAsync(bool animated)
        {
            while (_stack.Count > 1) Remove(CurrentPage);
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            var index = _stack.IndexOf(before);
            if (index < 0) throw new ArgumentException("before must be in the navigation stack");
            _stack.Insert(index, page);
            page.Parent = this;
        }

        internal void RemovePage(Page page)
        {
            if (!_stack.Contains(page)) throw new ArgumentException("page must be in the navigation stack");
            Remove(page);
        }

        void Push(Page page)
        {
            if (_stack.Contains(page)) throw new InvalidOperationException("The page is already in the navigation stack");
            _stack.Add(page);
            page.Parent = this;
            Changed();
        }

        Page Remove(Page page)
        {
            _stack.Remove(page);
            page.Parent = null;
            Changed();
            return page;
        }

        void Changed()
        {
            OnPropertyChanged(nameof(CurrentPage));
            Application.Current?.UpdateShownPages();
        }

        // the current page first, then a pop if there is a page to go back to
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (_stack.Count < 2) return false;
            var popped = Remove(CurrentPage);
            Popped?.Invoke(this, new NavigationEventArgs(popped));
            return true;
        }

        internal override IEnumerable<Element> ChildElements() => _stack.Concat(base.ChildElements());
    }

    // Page.Navigation: the NavigationPage holding the page, and the application's modal stack.
    internal sealed class PageNavigation : INavigation
    {
        readonly Page _page;

        internal PageNavigation(Page page) => _page = page;

        NavigationPage NavigationPage
        {
            get
            {
                for (Element e = _page; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }
        }

        NavigationPage Required => NavigationPage
            ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No application");

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new Page[0];
        public IReadOnlyList<Page> NavigationStack => NavigationPage?.Stack ?? new Page[0];
        public void InsertPageBefore(Page page, Page before) => Required.InsertPageBefore(page, before);
        public void RemovePage(Page page) => Required.RemovePage(page);
        public Task PushAsync(Page page) => Required.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Required.PushAsync(page, animated);
        public Task<Page> PopAsync() => Required.PopAsync();
        public Task<Page> PopAsync(bool animated) => Required.PopAsync(animated);
        public Task PopToRootAsync() => Required.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Required.PopToRootAsync(animated);
        public Task PushModalAsync(Page page) => App.PushModal(page);
        /// <summary>
        /// The animated flag is dropped here, so pushing a modal page looks the same whatever value
        /// is passed.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
        public Task<Page> PopModalAsync() => App.PopModal(false);
        public Task<Page> PopModalAsync(bool animated) => App.PopModal(false);
    }

    // An alert or action sheet waiting for the user's answer (shown by the text platform).
    internal sealed class AlertRequest
    {
        static readonly List<AlertRequest> OpenRequests = new List<AlertRequest>();
        readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        IDisposable _wait;

        internal string Title { get; private set; }
        internal string Message { get; private set; }
        internal IReadOnlyList<string> Buttons { get; private set; }

        // a new platform starts with no alert of an earlier app open
        internal static void Reset()
        {
            lock (OpenRequests) OpenRequests.Clear();
        }

        internal static AlertRequest Top
        {
            get { lock (OpenRequests) return OpenRequests.LastOrDefault(); }
        }

        internal static Task<string> Show(string title, string message, IEnumerable<string> buttons)
        {
            var request = new AlertRequest
            {
                Title = title, Message = message,
                Buttons = buttons.Where(b => b != null).ToList(),
                _wait = Dispatcher.BeginUserWait(),
            };
            lock (OpenRequests) OpenRequests.Add(request);
            return request._answer.Task;
        }

        internal void Answer(string button)
        {
            lock (OpenRequests)
                if (!OpenRequests.Remove(this)) return;
            _wait.Dispose();
            _answer.SetResult(button);
        }
    }
}
