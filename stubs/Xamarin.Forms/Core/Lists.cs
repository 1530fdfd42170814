// Stand-in for Xamarin.Forms: templated lists (DataTemplate, ViewCell, ListView, CollectionView) and their events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single, Multiple }

    public class DataTemplate
    {
        readonly Func<object> _loadTemplate;

        public DataTemplate(Func<object> loadTemplate) => _loadTemplate = loadTemplate;
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }

        // a fresh element tree each time
        public object CreateContent() => _loadTemplate();
    }

    public abstract class Cell : Element { }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set { Layout.Reparent(this, _view, value); _view = value; }
        }

        internal override IEnumerable<Element> ChildElements() => _view == null ? base.ChildElements() : new[] { _view };
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) => (Group, Item, ItemIndex) = (group, item, itemIndex);

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) => (SelectedItem, SelectedItemIndex) = (selectedItem, selectedItemIndex);

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) => (Item, ItemIndex) = (item, itemIndex);

        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object previousSelection, object currentSelection)
            => (PreviousSelection, CurrentSelection) = (AsList(previousSelection), AsList(currentSelection));

        static IReadOnlyList<object> AsList(object item) => item == null ? new object[0] : new[] { item };

        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    // Common part of ListView and CollectionView: the items, each drawn through the ItemTemplate.
    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView),
            propertyChanged: (b, o, n) => ((ItemsView)b).ItemsSourceChanged(o, n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView),
            propertyChanged: (b, o, n) => ((ItemsView)b).Invalidate());
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView));
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommandParameter), typeof(object), typeof(ItemsView));

        List<(object Item, Element Root, View View)> _realized;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }

        public event EventHandler RemainingItemsThresholdReached;

        // items and their views, built once per change of the source
        internal IReadOnlyList<(object Item, Element Root, View View)> Realize()
        {
            if (_realized != null) return _realized;
            _realized = new List<(object, Element, View)>();
            foreach (var item in ItemsSource ?? new object[0])
            {
                var content = ItemTemplate?.CreateContent() ?? new Label { Text = item?.ToString() };
                var root = (Element)content;
                root.BindingContext = item;
                root.Parent = this;
                _realized.Add((item, root, content as View ?? (content as ViewCell)?.View));
            }
            return _realized;
        }

        void ItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Invalidate();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Dispatcher.RunOnUi(Invalidate);

        void Invalidate()
        {
            foreach (var (_, root, _) in _realized ?? new List<(object, Element, View)>())
            {
                root.Parent = null;
                root.BindingContext = null;
            }
            _realized = null;
        }

        internal void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var command = RemainingItemsThresholdReachedCommand;
            var parameter = RemainingItemsThresholdReachedCommandParameter;
            if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
        }
    }

    public class ListView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null,
            BindingMode.OneWayToSource, (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));

        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        int IndexOf(object item) => Realize().Select(r => r.Item).ToList().IndexOf(item);

        // a tap on row N: selection (unless SelectionMode is None), then ItemTapped
        internal void NotifyRowTapped(int index)
        {
            var item = Realize()[index].Item;
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            // This stub has no grouping, so Group is always null; Xamarin.Forms passes the tapped
            // row's group when IsGroupingEnabled is set.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        internal void SendItemAppearing(int index) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(Realize()[index].Item, index));
    }

    public class CollectionView : ItemsView
    {
        /// <summary>
        /// The stub keeps only one selected item. Multiple mode gets no SelectedItems list here,
        /// unlike Xamarin.Forms' CollectionView, which keeps that mode's selection in
        /// SelectedItems.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(CollectionView));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CollectionView), null,
            BindingMode.TwoWay, (b, o, n) => ((CollectionView)b).SelectionChangedCore(o, n));
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(CollectionView));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(CollectionView));

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void SelectionChangedCore(object oldValue, object newValue)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(oldValue, newValue));
            var command = SelectionChangedCommand;
            if (command != null && command.CanExecute(SelectionChangedCommandParameter)) command.Execute(SelectionChangedCommandParameter);
        }
    }
}
