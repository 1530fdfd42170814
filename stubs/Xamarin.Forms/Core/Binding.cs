// Stand-in for Xamarin.Forms: bindings (paths with dots and indexers, modes, converters, relative sources) and value conversion.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// This stub has no FallbackValue or TargetNullValue, unlike Xamarin.Forms' BindingBase. An
    /// unresolved path always gives the property's DefaultValue, and a null source value is passed
    /// on unchanged.
    /// </summary>
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// The ancestor type is not checked here, so a FindAncestor mode with a null ancestorType
        /// passes the constructor, unlike Xamarin.Forms, which throws for it.
        /// </summary>
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1) => (Mode, AncestorType, AncestorLevel) = (mode, ancestorType, ancestorLevel);

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
    }

    // One binding applied to one property of one object: follows the path, listens to every step, pushes back.
    internal sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly Binding _binding;
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _listened = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        readonly List<string> _steps;
        object _owner;
        bool _detached;

        internal BindingExpression(BindableObject target, BindableProperty property, Binding binding, bool fromStyle)
            => (_target, _property, _binding, FromStyle, _steps) = (target, property, binding, fromStyle, ParsePath(binding.Path));

        internal bool FromStyle { get; }
        internal bool UsesAncestor => _binding.Source is RelativeBindingSource r && r.Mode >= RelativeBindingSourceMode.FindAncestor
            || _binding.Source == null && _property == BindableObject.BindingContextProperty;

        internal BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        // "A.B[key].C" → "A", "B", "[key]", "C"
        static List<string> ParsePath(string path)
        {
            var steps = new List<string>();
            foreach (var part in (path ?? "").Trim().Split('.'))
            {
                var p = part.Trim();
                while (p.Length > 0)
                {
                    var i = p.IndexOf('[');
                    if (i < 0) { steps.Add(p); break; }
                    if (i > 0) steps.Add(p.Substring(0, i));
                    var end = p.IndexOf(']', i);
                    steps.Add(p.Substring(i, end - i + 1));
                    p = p.Substring(end + 1);
                }
            }
            return steps;
        }

        internal void Detach()
        {
            _detached = true;
            Unlisten();
        }

        void Unlisten()
        {
            foreach (var (source, handler) in _listened) source.PropertyChanged -= handler;
            _listened.Clear();
        }

        object ResolveSource()
        {
            if (_binding.Source is RelativeBindingSource rel)
            {
                // TemplatedParent gets no handling of its own in this stub and falls through to
                // the ancestor walk below, unlike Xamarin.Forms, which binds it to the templated
                // parent of a control template.
                if (rel.Mode == RelativeBindingSourceMode.Self) return _target;
                var level = rel.AncestorLevel;
                for (var e = Ancestor(_target); e != null; e = Ancestor(e))
                {
                    var candidate = rel.Mode == RelativeBindingSourceMode.FindAncestor ? e : e.BindingContext;
                    if (rel.AncestorType.IsInstanceOfType(candidate) && --level <= 0) return candidate;
                }
                return null;
            }
            if (_binding.Source != null) return _binding.Source;
            if (_property == BindableObject.BindingContextProperty) return Ancestor(_target)?.BindingContext;
            return _target.BindingContext;
        }

        static BindableObject Ancestor(BindableObject b) => b is Element e ? e.Parent : (b as Behavior)?.AssociatedObject;

        // Source → target.
        internal void Apply()
        {
            if (_detached) return;
            Unlisten();
            _owner = null;
            var mode = Mode;
            var value = ResolveSource();
            var resolved = value != null || _steps.Count == 0;
            for (var i = 0; i < _steps.Count && resolved; i++)
            {
                if (value == null) { resolved = false; break; }
                if (mode != BindingMode.OneTime) Listen(value, _steps[i]);
                if (i == _steps.Count - 1) _owner = value;
                resolved = TryGetStep(value, _steps[i], out value, out _);
            }
            if (mode == BindingMode.OneWayToSource)
            {
                PushToSource();
                return;
            }
            object result;
            if (!resolved) result = _property.DefaultValue;
            else if (!TryConvertForTarget(value, out result)) return;
            if (!ValueConverter.TryConvert(result, _property.ReturnType, out result)) return;
            _target.SetValueCore(_property, result, FromStyle, this);
        }

        bool TryConvertForTarget(object value, out object result)
        {
            result = value;
            try
            {
                result = ConvertAndFormat(_binding, value, _property.ReturnType);
                return true;
            }
            catch (Exception ex)
            {
                Dispatcher.Report(ex);
                return false;
            }
        }

        // Target → source (TwoWay, OneWayToSource).
        internal void PushToSource()
        {
            var mode = Mode;
            if (_detached || (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource)) return;
            if (_owner == null || _steps.Count == 0) return;
            var last = _steps[_steps.Count - 1];
            if (!TryGetStep(_owner, last, out _, out var member)) return;
            var destType = member is PropertyInfo p ? p.PropertyType : typeof(object);
            try
            {
                var value = _target.GetValue(_property);
                if (_binding.Converter != null)
                    value = _binding.Converter.ConvertBack(value, destType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                // like Xamarin.Forms, a value the source property cannot take is dropped
                if (!ValueConverter.TryConvert(value, destType, out value) || !(member is PropertyInfo prop) || !prop.CanWrite) return;
                prop.SetValue(_owner, value, prop.GetIndexParameters().Length == 1 ? new[] { IndexArgument(prop, last) } : null);
            }
            catch (Exception ex)
            {
                Dispatcher.Report(ex is TargetInvocationException t ? t.InnerException : ex);
            }
        }

        void Listen(object source, string step)
        {
            if (!(source is INotifyPropertyChanged npc)) return;
            var isIndexer = step.StartsWith("[");
            PropertyChangedEventHandler handler = (s, e) =>
            {
                var name = e.PropertyName;
                if (string.IsNullOrEmpty(name) || name == step
                    || isIndexer && (name == "Item[]" || name == "Item" || name == "Item" + step))
                    Dispatcher.RunOnUi(Apply);
            };
            npc.PropertyChanged += handler;
            _listened.Add((npc, handler));
        }

        static object IndexArgument(PropertyInfo indexer, string step)
        {
            var raw = step.Substring(1, step.Length - 2).Trim();
            var type = indexer.GetIndexParameters()[0].ParameterType;
            return type == typeof(string) ? raw : System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        // one evaluation, no listening (a Picker's ItemDisplayBinding)
        internal static object Evaluate(Binding binding, object source)
        {
            var value = binding.Source ?? source;
            foreach (var step in ParsePath(binding.Path))
                if (value == null || !TryGetStep(value, step, out value, out _)) return null;
            return ConvertAndFormat(binding, value, typeof(string));
        }

        // the binding's Converter, then its StringFormat
        static object ConvertAndFormat(Binding binding, object value, Type targetType)
        {
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, targetType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            return binding.StringFormat != null ? string.Format(CultureInfo.CurrentCulture, binding.StringFormat, value) : value;
        }

        internal static bool TryGetStep(object source, string step, out object value, out MemberInfo member)
        {
            value = null;
            member = null;
            try
            {
                var type = source.GetType();
                if (step.StartsWith("["))
                {
                    var indexers = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 1).ToList();
                    var indexer = indexers.FirstOrDefault(p => p.GetIndexParameters()[0].ParameterType == typeof(string)) ?? indexers.FirstOrDefault();
                    if (indexer == null) return false;
                    member = indexer;
                    value = indexer.GetValue(source, new[] { IndexArgument(indexer, step) });
                    return true;
                }
                var prop = FindProperty(type, step);
                if (prop == null) return false;
                member = prop;
                value = prop.GetValue(source);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // the most derived public property of that name (a "new" property hides the base one)
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
        }
    }

    // Conversions used by bindings, SetValue and the XAML loader (invariant culture, like Xamarin.Forms).
    internal static class ValueConverter
    {
        internal static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (type == typeof(object)) return true;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null || value is string e && e.Length == 0 && underlying != null)
            {
                result = type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value)) return true;
            type = underlying ?? type;
            try
            {
                if (type == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                    return true;
                }
                if (value is string s)
                {
                    var converter = type.GetCustomAttribute<TypeConverterAttribute>()?.Create();
                    if (converter != null) { result = converter.ConvertFromInvariantString(s); return true; }
                    if (type.IsEnum) { result = Enum.Parse(type, s.Trim(), true); return true; }
                    if (type == typeof(bool)) { result = bool.Parse(s.Trim()); return true; }
                }
                var op = FindImplicit(value.GetType(), type);
                if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
                if (type.IsEnum && value.GetType().IsPrimitive) { result = Enum.ToObject(type, value); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                {
                    result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type from, Type to)
            => from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to
                    && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
    }
}
