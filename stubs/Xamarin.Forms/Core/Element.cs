// Stand-in for Xamarin.Forms: the element tree (Element, VisualElement, View), name scopes, focus, behaviors, gestures.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                ReapplyAncestorBindings(this);
                OnParentSet();
            }
        }

        internal NameScope NameScope { get; set; }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.Find(name);
            return null;
        }

        protected virtual void OnParentSet() { }

        // children in the tree (content, layout children, toolbar items, gesture recognizers, pages)
        internal virtual IEnumerable<Element> ChildElements() => Enumerable.Empty<Element>();

        internal override IEnumerable<BindableObject> ContextChildren() => ChildElements();

        protected override void OnBindingContextChanged()
        {
            foreach (var child in ContextChildren().ToList()) SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        static void ReapplyAncestorBindings(BindableObject b)
        {
            b.ReapplyBindings(true);
            foreach (var child in b.ContextChildren().ToList()) ReapplyAncestorBindings(child);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    internal sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        internal NameScope(NameScope parent) => Parent = parent;

        internal NameScope Parent { get; }

        internal void Register(string name, object value)
        {
            if (_names.ContainsKey(name)) throw new XamlParseException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = value;
        }

        internal object Find(string name) => _names.TryGetValue(name, out var v) ? v : Parent?.Find(name);
    }

    // A collection that tells its owner about added and removed items.
    internal sealed class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> _added, _removed;

        internal ElementCollection(Action<T> added, Action<T> removed = null) => (_added, _removed) = (added, removed);

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _added(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); _removed?.Invoke(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); _removed?.Invoke(old); _added(item); }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items) _removed?.Invoke(item);
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) => (VisualElement, IsFocused) = (visualElement, isFocused);

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        /// <summary>
        /// Opacity is stored as given in this stub. Xamarin.Forms, by contrast, coerces
        /// OpacityProperty values into the range 0 to 1.
        /// </summary>
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement),
            propertyChanged: (b, o, n) => ((Style)n)?.Apply(b));

        // Look-only properties: kept as given (typed where Xamarin.Forms converts them), nothing draws them.
        static BindableProperty Look(string name, Type type = null) => BindableProperty.Create(name, type ?? typeof(object), typeof(VisualElement));
        public static readonly BindableProperty BackgroundColorProperty = Look("BackgroundColor", typeof(Color)), TextColorProperty = Look("TextColor", typeof(Color)),
            PlaceholderColorProperty = Look("PlaceholderColor", typeof(Color)), BorderColorProperty = Look("BorderColor", typeof(Color)),
            SeparatorColorProperty = Look("SeparatorColor", typeof(Color)), ColorProperty = Look("Color", typeof(Color)),
            BarBackgroundColorProperty = Look("BarBackgroundColor", typeof(Color)), BarTextColorProperty = Look("BarTextColor", typeof(Color)),
            MarginProperty = Look("Margin", typeof(Thickness)), PaddingProperty = Look("Padding", typeof(Thickness));
        public static readonly BindableProperty FontSizeProperty = Look("FontSize"), FontAttributesProperty = Look("FontAttributes"),
            FontFamilyProperty = Look("FontFamily"), HorizontalOptionsProperty = Look("HorizontalOptions"), VerticalOptionsProperty = Look("VerticalOptions"),
            HorizontalTextAlignmentProperty = Look("HorizontalTextAlignment"), VerticalTextAlignmentProperty = Look("VerticalTextAlignment"),
            LineBreakModeProperty = Look("LineBreakMode"), MaxLinesProperty = Look("MaxLines"), CornerRadiusProperty = Look("CornerRadius"),
            HasShadowProperty = Look("HasShadow"), BorderWidthProperty = Look("BorderWidth"), SpacingProperty = Look("Spacing"),
            OrientationProperty = Look("Orientation"), RowSpacingProperty = Look("RowSpacing"), ColumnSpacingProperty = Look("ColumnSpacing"),
            HasUnevenRowsProperty = Look("HasUnevenRows"), RowHeightProperty = Look("RowHeight"), SeparatorVisibilityProperty = Look("SeparatorVisibility"),
            CachingStrategyProperty = Look("CachingStrategy"), AlignItemsProperty = Look("AlignItems"), JustifyContentProperty = Look("JustifyContent"),
            StyleClassProperty = Look("StyleClass"), AspectProperty = Look("Aspect"), HeightRequestProperty = Look("HeightRequest"),
            WidthRequestProperty = Look("WidthRequest"), MinimumHeightRequestProperty = Look("MinimumHeightRequest");

        internal static VisualElement FocusedElement { get; set; }
        ResourceDictionary _resources;

        public VisualElement()
        {
            Behaviors = new ElementCollection<Behavior>(b =>
            {
                ((IAttachedObject)b).AttachTo(this);
                SetInheritedBindingContext(b, BindingContext);
            }, b => ((IAttachedObject)b).DetachFrom(this));
        }

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        // a command that cannot run disables its button (Xamarin.Forms' IsEnabledCore)
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore; set => SetValue(IsEnabledProperty, value); }
        protected virtual bool IsEnabledCore => true;
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<Behavior> Behaviors { get; }
        /// <summary>
        /// Triggers is a plain list here, so adding a trigger does not attach it to the element. In
        /// Xamarin.Forms, the Triggers collection attaches each trigger as it is added.
        /// </summary>
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        internal ResourceDictionary ResourcesOrNull => _resources;
        public bool IsFocused => FocusedElement == this;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Focus is tracked here in the one static FocusedElement, so focusing an element first
        /// unfocuses whichever element held focus. Xamarin.Forms instead asks the platform renderer
        /// through FocusChangeRequested and returns that answer.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            if (!IsEnabled || !IsVisible) return false;
            FocusedElement?.Unfocus();
            FocusedElement = this;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            OnPropertyChanged(nameof(IsFocused));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            FocusedElement = null;
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
            OnPropertyChanged(nameof(IsFocused));
        }

        internal override IEnumerable<BindableObject> ContextChildren() => base.ContextChildren().Concat(Behaviors);
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ElementCollection<IGestureRecognizer>(g => { if (g is Element e) e.Parent = this; },
                g => { if (g is Element e) e.Parent = null; });
        }

        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<Element> ChildElements() => GestureRecognizers.OfType<Element>();
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        protected Behavior(Type associatedType) => AssociatedType = associatedType;

        protected Type AssociatedType { get; }
        internal BindableObject AssociatedObject { get; private set; }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            if (!AssociatedType.IsInstanceOfType(bindable))
                throw new InvalidOperationException($"{GetType().Name} cannot be attached to {bindable.GetType().Name}");
            AssociatedObject = bindable;
            OnAttachedTo(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            OnDetachingFrom(bindable);
            AssociatedObject = null;
        }

        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Tapped;

        internal void SendTapped(View sender)
        {
            var parameter = CommandParameter;
            if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    public static class ViewExtensions
    {
        // nothing is drawn: the fade ends at once
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250)
        {
            // The length argument is ignored and there is no easing parameter. False, which in
            // Xamarin.Forms means the animation was not cancelled, comes back at once.
            view.Opacity = opacity;
            return Task.FromResult(false);
        }
    }

    public static class VisualStateManager
    {
        // no element of this stand-in has visual state groups: like Xamarin.Forms then, nothing to go to
        public static bool GoToState(VisualElement visualElement, string name) => false;
    }
}
