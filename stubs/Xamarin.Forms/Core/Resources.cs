// Stand-in for Xamarin.Forms: resource dictionaries (merged dictionaries, implicit styles), styles, setters and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new ObservableCollection<ResourceDictionary>();
        public int Count => _items.Count;
        public IEnumerable<string> Keys => _items.Keys;
        public IEnumerable<object> Values => _items.Values;

        public object this[string index]
        {
            get => TryGetValue(index, out var value) ? value
                : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set => _items[index] = value;
        }

        public void Add(string key, object value)
        {
            if (_items.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _items.Add(key, value);
        }

        // an implicit style is keyed by its target type
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => _items.Remove(key);
        public void Clear() => _items.Clear();

        // own items first, then the merged dictionaries, the last merged first
        public bool TryGetValue(string key, out object value)
        {
            if (_items.TryGetValue(key, out value)) return true;
            foreach (var merged in MergedDictionaries.Reverse())
                if (merged.TryGetValue(key, out value)) return true;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        // a binding as value gives each styled element its own binding
        internal void Apply(BindableObject target)
        {
            if (Value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(Property.ReturnType))
                target.SetBindingCore(Property, binding, true);
            else
                target.SetValueCore(Property, Value, true, null);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style() { }
        public Style(Type targetType) => TargetType = targetType;

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        // triggers only change looks here: kept without effect
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        // values the element sets itself win
        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var setter in Setters) setter.Apply(target);
        }
    }

    public abstract class TriggerBase
    {
        public Type TargetType { get; set; }
    }

    /// <summary>
    /// The stub never applies these Setters, unlike Xamarin.Forms, where they take effect while the
    /// element's Property equals Value.
    /// </summary>
    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        public Trigger() { }
        public Trigger(Type targetType) => TargetType = targetType;

        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }
}
