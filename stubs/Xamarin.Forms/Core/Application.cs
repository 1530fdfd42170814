// Stand-in for Xamarin.Forms: the application (main page, modal stack, resources, persisted Properties).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        readonly List<Page> _modalStack = new List<Page>();
        List<Page> _shown = new List<Page>();
        Page _mainPage;
        ResourceDictionary _resources;
        IDictionary<string, object> _properties;

        public Application() => Current = this;

        public static Application Current { get; set; }

        // the new page appears (Appearing), the old one disappears; open modal pages are closed
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                if (_mainPage != null) _mainPage.Parent = null;
                foreach (var modal in _modalStack) modal.Parent = null;
                _modalStack.Clear();
                _mainPage = value;
                if (value != null) value.Parent = this;
                OnPropertyChanged();
                UpdateShownPages();
            }
        }

        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        internal ResourceDictionary ResourcesOrNull => _resources;
        public IDictionary<string, object> Properties => _properties ??= LoadProperties();
        internal IReadOnlyList<Page> ModalStack => _modalStack;

        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        // raised when the back key closes a modal page (pops asked by code do not raise it)
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;

        protected virtual void OnStart() { }
        internal void SendStart() => OnStart();

        internal Task PushModal(Page page)
        {
            _modalStack.Add(page);
            page.Parent = this;
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
            UpdateShownPages();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal(bool byBackKey)
        {
            var page = _modalStack.LastOrDefault();
            if (page == null) return Task.FromResult<Page>(null);
            _modalStack.RemoveAt(_modalStack.Count - 1);
            page.Parent = null;
            UpdateShownPages();
            // Xamarin.Forms raises ModalPopped after every modal pop, but this stub raises it only
            // when byBackKey is true.
            if (byBackKey) ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            return Task.FromResult(page);
        }

        // The pages on screen: the top modal page or the main page, and the current page of each NavigationPage.
        internal void UpdateShownPages()
        {
            var shown = new List<Page>();
            for (var page = _modalStack.LastOrDefault() ?? _mainPage; page != null; page = (page as NavigationPage)?.CurrentPage)
                shown.Add(page);
            var old = _shown;
            _shown = shown;
            foreach (var page in Enumerable.Reverse(old).Where(p => !shown.Contains(p))) page.SendDisappearing();
            foreach (var page in shown.Where(p => !old.Contains(p))) page.SendAppearing();
        }

        internal override IEnumerable<Element> ChildElements() => _modalStack.Prepend(_mainPage).Where(p => p != null);

        // LocalApplicationData/<assembly of the application class>/Properties.json
        string PropertiesFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            GetType().Assembly.GetName().Name, "Properties.json");

        IDictionary<string, object> LoadProperties()
        {
            var properties = new Dictionary<string, object>();
            if (!File.Exists(PropertiesFile)) return properties;
            using var doc = JsonDocument.Parse(File.ReadAllText(PropertiesFile));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var v = p.Value;
                properties[p.Name] = v.ValueKind switch
                {
                    JsonValueKind.String => v.GetString(),
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => v.TryGetInt64(out var l) ? l : (object)v.GetDouble(),
                    _ => null,
                };
            }
            return properties;
        }

        /// <summary>
        /// This stub writes the file synchronously and returns an already completed task, unlike
        /// Xamarin.Forms, whose save runs asynchronously. An int saved here comes back from
        /// LoadProperties as a long, and any unlisted type comes back as its string, whereas
        /// Xamarin.Forms' serializer keeps each value's type.
        /// </summary>
        public Task SavePropertiesAsync()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PropertiesFile));
            using (var stream = File.Create(PropertiesFile))
            using (var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                json.WriteStartObject();
                foreach (var pair in Properties)
                {
                    switch (pair.Value)
                    {
                        case null: json.WriteNull(pair.Key); break;
                        case bool b: json.WriteBoolean(pair.Key, b); break;
                        case byte _: case short _: case int _: case long _: case ushort _: case uint _:
                            json.WriteNumber(pair.Key, Convert.ToInt64(pair.Value)); break;
                        case float _: case double _: case decimal _:
                            json.WriteNumber(pair.Key, Convert.ToDouble(pair.Value)); break;
                        default: json.WriteString(pair.Key, Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture)); break;
                    }
                }
                json.WriteEndObject();
            }
            return Task.CompletedTask;
        }
    }
}
