// Stand-in for Xamarin.Forms: controls (Label, Entry, Button, Image, Switch, Picker, ActivityIndicator, ToolbarItem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) => (OldTextValue, NewTextValue) = (oldTextValue, newTextValue);

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) => Value = value;
        public bool Value { get; }
    }

    // Follows a command's CanExecute for buttons and menu items.
    internal sealed class CommandState
    {
        readonly Action _changed;
        ICommand _command;
        object _parameter;

        internal CommandState(Action changed) => _changed = changed;

        internal bool CanExecute { get; private set; } = true;

        internal void Watch(ICommand command, object parameter)
        {
            if (_command != command)
            {
                if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
                _command = command;
                if (command != null) command.CanExecuteChanged += OnCanExecuteChanged;
            }
            Refresh(parameter);
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => Dispatcher.RunOnUi(() => Refresh(_parameter));

        void Refresh(object parameter)
        {
            _parameter = parameter;
            CanExecute = _command?.CanExecute(parameter) ?? true;
            _changed();
        }

        internal void Execute()
        {
            if (_command != null && _command.CanExecute(_parameter)) _command.Execute(_parameter);
        }
    }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        /// <summary>
        /// This stub's Label has Text as its only bindable property, unlike Xamarin.Forms' Label,
        /// which also has properties for formatted text, color, font and alignment.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class Entry : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Entry), null, BindingMode.TwoWay,
            (b, o, n) => ((Entry)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(Entry));
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(Entry), Keyboard.Default);
        public static readonly BindableProperty TextTransformProperty = BindableProperty.Create(nameof(TextTransform), typeof(TextTransform), typeof(Entry), TextTransform.Default);
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(Entry));
        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object), typeof(Entry));
        public static readonly BindableProperty CursorPositionProperty = BindableProperty.Create(nameof(CursorPosition), typeof(int), typeof(Entry));
        public static readonly BindableProperty SelectionLengthProperty = BindableProperty.Create(nameof(SelectionLength), typeof(int), typeof(Entry));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public int CursorPosition { get => (int)GetValue(CursorPositionProperty); set => SetValue(CursorPositionProperty, value); }
        public int SelectionLength { get => (int)GetValue(SelectionLengthProperty); set => SetValue(SelectionLengthProperty, value); }

        public event EventHandler Completed;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
            var command = ReturnCommand;
            if (command != null && command.CanExecute(ReturnCommandParameter)) command.Execute(ReturnCommandParameter);
        }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button),
            propertyChanged: (b, o, n) => ((Button)b).WatchCommand());
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button),
            propertyChanged: (b, o, n) => ((Button)b).WatchCommand());
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(Button));

        readonly CommandState _command;

        public Button() => _command = new CommandState(() => OnPropertyChanged(nameof(IsEnabled)));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource Image { get => (ImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        protected override bool IsEnabledCore => _command.CanExecute;

        /// <summary>
        /// This stub raises only Clicked, unlike Xamarin.Forms' Button, which also raises Pressed
        /// and Released.
        /// </summary>
        public event EventHandler Clicked;

        void WatchCommand() => _command.Watch(Command, CommandParameter);

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            _command.Execute();
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false,
            BindingMode.TwoWay, (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }

        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator));

        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Picker));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker),
            propertyChanged: (b, o, n) => ((Picker)b).ItemsSourceChanged(o, n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1,
            BindingMode.TwoWay, (b, o, n) => ((Picker)b).SelectedIndexChangedCore());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null,
            BindingMode.TwoWay, (b, o, n) => ((Picker)b).SyncIndex());
        public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding), typeof(BindingBase), typeof(Picker));

        bool _syncing;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public BindingBase ItemDisplayBinding { get => (BindingBase)GetValue(ItemDisplayBindingProperty); set => SetValue(ItemDisplayBindingProperty, value); }
        /// <summary>
        /// This stub uses a plain list, so adding or removing entries neither re-syncs
        /// SelectedIndex nor raises any event, unlike Xamarin.Forms, whose Items collection is
        /// observed and updates the picker.
        /// </summary>
        public IList<string> Items { get; } = new List<string>();

        public event EventHandler SelectedIndexChanged;

        internal IList<object> AllItems => (ItemsSource ?? (IList)Items).Cast<object>().ToList();

        internal string ItemText(object item) => ItemDisplayBinding is Binding b
            ? BindingExpression.Evaluate(b, item)?.ToString() : item?.ToString();

        void ItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            SyncIndex();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Dispatcher.RunOnUi(SyncIndex);

        // the selected item stays when the list changes; the index follows it
        void SyncIndex()
        {
            _syncing = true;
            try { SelectedIndex = AllItems.IndexOf(SelectedItem); }
            finally { _syncing = false; }
        }

        void SelectedIndexChangedCore()
        {
            if (!_syncing)
            {
                var items = AllItems;
                var index = SelectedIndex;
                SelectedItem = index >= 0 && index < items.Count ? items[index] : null;
            }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem),
            propertyChanged: (b, o, n) => ((MenuItem)b).WatchCommand());
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem),
            propertyChanged: (b, o, n) => ((MenuItem)b).WatchCommand());
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);

        readonly CommandState _command;

        public MenuItem() => _command = new CommandState(() => OnPropertyChanged(nameof(IsEnabled)));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && _command.CanExecute; set => SetValue(IsEnabledProperty, value); }

        public event EventHandler Clicked;

        void WatchCommand() => _command.Watch(Command, CommandParameter);

        internal void Activate()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            _command.Execute();
        }
    }

    public class ToolbarItem : MenuItem
    {
        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(ToolbarItemOrder), typeof(ToolbarItem));

        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }
    }
}
