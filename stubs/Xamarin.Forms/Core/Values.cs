// Stand-in for Xamarin.Forms: value types and their XAML converters (Color, Thickness, ImageSource, Keyboard, OnPlatform), Device, DependencyService.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public abstract class TypeConverter
    {
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
        public abstract object ConvertFromInvariantString(string value);
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) => ConverterTypeName = type.AssemblyQualifiedName;
        public string ConverterTypeName { get; }
        internal TypeConverter Create() => (TypeConverter)Activator.CreateInstance(Type.GetType(ConverterTypeName, true));
    }

    [TypeConverter(typeof(ColorTypeConverter))]
    public readonly struct Color
    {
        readonly bool _isSet;

        public Color(double r, double g, double b, double a = 1) => (R, G, B, A, _isSet) = (r, g, b, a, true);

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !_isSet;

        /// <summary>
        /// The default struct reads 0 for R, G, B and A here, while Xamarin.Forms gives -1 for each
        /// component of Color.Default.
        /// </summary>
        public static Color Default => default;
        public static Color Transparent => new Color(1, 1, 1, 0);
        public static Color White => FromRgb(255, 255, 255);
        public static Color Black => FromRgb(0, 0, 0);
        public static Color Red => FromRgb(255, 0, 0);
        public static Color Green => FromRgb(0, 128, 0);
        public static Color Blue => FromRgb(0, 0, 255);
        public static Color Gray => FromRgb(128, 128, 128);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB
        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6) h = "FF" + h;
            // A hex string of any other length throws here. In Xamarin.Forms, FromHex returns
            // Color.Default for such a string instead.
            if (h.Length != 8) throw new FormatException($"Invalid colour '{hex}'");
            int Part(int i) => int.Parse(h.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return FromRgba(Part(2), Part(4), Part(6), Part(0));
        }

        public string ToHex() => IsDefault ? "Default"
            : $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";

        /// <summary>
        /// In Xamarin.Forms, Color.ToString gives bracketed text listing A, R, G, B and further
        /// components. This stub gives the hex string, or "Default" for an unset colour.
        /// </summary>
        public override string ToString() => ToHex();
    }

    public class ColorTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var s = value?.Trim() ?? "";
            if (s.StartsWith("#")) return Color.FromHex(s);
            if (s.StartsWith("Color.")) s = s.Substring(6);
            // Only the few named colours declared on this stub's Color resolve, and rgb(), rgba(),
            // hsl() and hsla() strings throw. The Xamarin.Forms converter parses those forms and
            // knows the full named-colour list.
            var named = typeof(Color).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named?.PropertyType == typeof(Color)) return named.GetValue(null);
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }

        public Thickness(double left, double top, double right, double bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var p = value.Split(',').Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            switch (p.Length)
            {
                case 1: return new Thickness(p[0]);
                case 2: return new Thickness(p[0], p[1]);
                case 4: return new Thickness(p[0], p[1], p[2], p[3]);
                default: throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Thickness");
            }
        }
    }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = token => Task.FromResult(stream()) };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        /// <summary>
        /// Only http and https URIs become a UriImageSource here. Xamarin.Forms treats any absolute
        /// URI except file: as a URI, so in this stub other schemes fall through to FromFile.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => source == null ? null
            : Uri.TryCreate(source, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https") ? FromUri(uri) : FromFile(source);

        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);

        public virtual bool IsEmpty => false;
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public override string ToString() => File;
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override bool IsEmpty => Stream == null;
        public override string ToString() => "(stream)";
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override bool IsEmpty => Uri == null;
        public override string ToString() => Uri?.ToString();
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => (ImageSource)value;
    }

    [TypeConverter(typeof(KeyboardTypeConverter))]
    public class Keyboard
    {
        readonly string _name;

        Keyboard(string name) => _name = name;

        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Plain { get; } = new Keyboard(nameof(Plain));
        public static Keyboard Chat { get; } = new Keyboard(nameof(Chat));
        public static Keyboard Email { get; } = new Keyboard(nameof(Email));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));
        public static Keyboard Telephone { get; } = new Keyboard(nameof(Telephone));
        public static Keyboard Text { get; } = new Keyboard(nameof(Text));
        public static Keyboard Url { get; } = new Keyboard(nameof(Url));

        public override string ToString() => _name;
    }

    public sealed class KeyboardTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var name = value.Trim();
            if (name.StartsWith("Keyboard.")) name = name.Substring(9);
            return typeof(Keyboard).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                ?? throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Keyboard");
        }
    }

    public sealed class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value.Split(',').Select(s => s.Trim()).ToList();
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform) && ValueConverter.TryConvert(on.Value, typeof(T), out var value))
                    return (T)value;
            return onPlatform.Default;
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        // the text platform plays an Android phone
        public static string RuntimePlatform => Android;
        public static bool IsInvokeRequired => Dispatcher.Current != null && !Dispatcher.Current.CheckAccess();

        public static void BeginInvokeOnMainThread(Action action) => Dispatcher.BeginInvoke(action);
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        static readonly object Lock = new object();
        static readonly Dictionary<Type, Type> Implementations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        // the type itself and every interface it implements
        public static void Register<T>() where T : class
        {
            lock (Lock)
                foreach (var t in typeof(T).GetInterfaces().Prepend(typeof(T)))
                {
                    Implementations[t] = typeof(T);
                    Instances.Remove(t);
                }
        }

        public static void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
        {
            lock (Lock)
            {
                Implementations[typeof(TInterface)] = typeof(TImplementation);
                Instances.Remove(typeof(TInterface));
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Lock)
            {
                Implementations.Remove(typeof(T));
                Instances[typeof(T)] = instance;
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            // Only types registered through these methods are found here. Xamarin.Forms also
            // discovers implementations marked with the assembly-level Dependency attribute.
            lock (Lock)
            {
                if (Instances.TryGetValue(typeof(T), out var instance) && fetchTarget == DependencyFetchTarget.GlobalInstance) return (T)instance;
                if (!Implementations.TryGetValue(typeof(T), out var type)) return (T)(Instances.TryGetValue(typeof(T), out instance) ? instance : null);
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(type);
                // one global instance per implementation, shared by the interfaces it was registered for
                var shared = Instances.Values.FirstOrDefault(v => v.GetType() == type) ?? Activator.CreateInstance(type);
                Instances[typeof(T)] = shared;
                return (T)shared;
            }
        }
    }
}
