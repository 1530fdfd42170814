// Stand-in for Xamarin.Forms: bindable objects and properties (local, style and bound values, inherited BindingContext).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode,
            BindingPropertyChangedDelegate changed)
        {
            PropertyName = name;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Changed = changed;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate Changed { get; }

        /// <summary>
        /// This stub takes only a change callback, unlike Xamarin.Forms' Create, which also accepts
        /// validate, changing, coerce and default-value-creator delegates.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext),
            typeof(object), typeof(BindableObject), propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        sealed class Slot
        {
            public object Value;
            public bool IsSet, FromStyle;
            public BindingExpression Binding;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        bool _inheritedContext;

        /// <summary>
        /// Only PropertyChanged is raised here; Xamarin.Forms' BindableObject also has a
        /// PropertyChanging event that fires before a value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
            => _slots.TryGetValue(property, out var s) && s.IsSet ? s.Value : property.DefaultValue;

        public bool IsSet(BindableProperty property) => _slots.TryGetValue(property, out var s) && s.IsSet;

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false, null);

        public void ClearValue(BindableProperty property)
        {
            if (!_slots.TryGetValue(property, out var s) || !s.IsSet) return;
            var old = s.Value;
            s.IsSet = false;
            s.Value = null;
            Changed(property, old, property.DefaultValue);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBindingCore(targetProperty, binding, false);

        public void RemoveBinding(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var s) && s.Binding != null)
            {
                s.Binding.Detach();
                s.Binding = null;
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable._slots.TryGetValue(BindingContextProperty, out var s);
            if (s != null && ((s.IsSet && !bindable._inheritedContext) || s.Binding != null)) return;
            bindable.SetValueCore(BindingContextProperty, value, false, null);
            bindable._inheritedContext = true;
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // Values set by a style give way to local values; a style binding writes at style level.
        internal void SetValueCore(BindableProperty property, object value, bool fromStyle, BindingExpression from)
        {
            if (!ValueConverter.TryConvert(value, property.ReturnType, out var converted))
                throw new ArgumentException($"Value '{value}' is not assignable to {property} ({property.ReturnType.Name}).");
            if (!_slots.TryGetValue(property, out var s)) _slots[property] = s = new Slot();
            if (fromStyle && IsLocal(s)) return;
            if (from != null && s.Binding != from) return;
            // like Xamarin.Forms: a value set by hand replaces a OneWay binding; a TwoWay binding stays and gets the value
            if (from == null && !fromStyle && s.Binding?.Mode == BindingMode.OneWay)
            {
                s.Binding.Detach();
                s.Binding = null;
            }
            var old = s.IsSet ? s.Value : property.DefaultValue;
            s.Value = converted;
            s.IsSet = true;
            s.FromStyle = s.Binding != null ? s.Binding.FromStyle : fromStyle;
            if (property == BindingContextProperty) _inheritedContext = false;
            if (!Equals(old, converted))
            {
                Changed(property, old, converted);
                if (from == null) s.Binding?.PushToSource();
            }
        }

        internal void SetBindingCore(BindableProperty property, BindingBase binding, bool fromStyle)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            if (!_slots.TryGetValue(property, out var s)) _slots[property] = s = new Slot();
            if (fromStyle && IsLocal(s)) return;
            s.Binding?.Detach();
            // The cast accepts only Binding, so any other BindingBase kind, such as a
            // MultiBinding, throws InvalidCastException here, unlike Xamarin.Forms, which accepts
            // it.
            s.Binding = new BindingExpression(this, property, (Binding)binding, fromStyle);
            s.FromStyle = fromStyle;
            s.Binding.Apply();
        }

        static bool IsLocal(Slot s) => s.Binding != null ? !s.Binding.FromStyle : s.IsSet && !s.FromStyle;

        void Changed(BindableProperty property, object old, object value)
        {
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        void BindingContextChangedCore()
        {
            ReapplyBindings(false);
            OnBindingContextChanged();
        }

        // Re-evaluates the bindings (all of them, or only those looking for an ancestor).
        internal void ReapplyBindings(bool ancestorOnly)
        {
            foreach (var pair in _slots.ToList())
            {
                var b = pair.Value.Binding;
                if (b == null || pair.Key == BindingContextProperty && !ancestorOnly) continue;
                if (!ancestorOnly || b.UsesAncestor) b.Apply();
            }
        }

        internal virtual IEnumerable<BindableObject> ContextChildren() => Enumerable.Empty<BindableObject>();
    }
}
