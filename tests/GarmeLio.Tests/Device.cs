using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using GalreVikApi;
using GarmeLio.Example;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms.Platform.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarmeLio.Tests
{
    /// <summary>
    /// The app as the example host starts it, on the text platform, against the GalreVik stand-in
    /// started in-process on a free loopback port, with the phone's settings in a fresh folder.
    /// </summary>
    public sealed class Device : IDisposable
    {
        public enum Settings { None, Server, SignedIn }

        readonly WebApplication _server;
        readonly TextPlatform _platform;
        readonly StringWriter _output = new StringWriter();
        readonly string _home;

        public Device(Settings settings = Settings.SignedIn, params string[] serverArgs)
        {
            // Port 0 lets the system choose a free port. serverArgs come last, so a key given
            // there overrides the defaults here.
            _server = GalreVikServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" }.Concat(serverArgs).ToArray());
            _server.StartAsync().GetAwaiter().GetResult();
            // Read after StartAsync, so the address holds the bound port rather than 0.
            Url = _server.Urls.First();

            var home = _home = Directory.CreateTempSubdirectory("garmelio-").FullName;
            // This variable is process-wide, which is why the assembly turns off parallel tests.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            // None writes no settings file, Server gives the address and dossier without
            // credentials, and SignedIn adds the user and password.
            if (settings != Settings.None)
            {
                Directory.CreateDirectory(Path.Combine(home, "GarmeLio"));
                var properties = settings == Settings.SignedIn
                    ? new { ApiEndPointUrl = Url, ApiDossierName = "DEMO", UserName = "demo", Password = "demo" }
                    : (object)new { ApiEndPointUrl = Url, ApiDossierName = "DEMO" };
                File.WriteAllText(Path.Combine(home, "GarmeLio", "Properties.json"), JsonSerializer.Serialize(properties));
            }

            _platform = Phone.Start(_output);
            Screen = _platform.Screen();
        }

        /// <summary>Signed in, Home's Start tapped: the empty article page.</summary>
        public static Device OnArticlePage()
        {
            var device = new Device();
            device.Tap("button Démarrer");
            return device;
        }

        public string Url { get; }

        /// <summary>
        /// Changes made through the store show on the app's next request, as the refresh test
        /// relies on.
        /// </summary>
        public GalreVikStore Store => _server.Services.GetRequiredService<GalreVikStore>();

        /// <summary>The last screen printed.</summary>
        public string Screen { get; private set; }

        /// <summary>What the platform services printed (beeps).</summary>
        public string Output => _output.ToString();

        public string Do(string command) => Screen = _platform.Execute(command);

        /// <summary>The number of the last screen's first element whose line contains the text.</summary>
        public int N(string text)
        {
            // Only element lines start with "["; list and picker rows start with spaces. The first
            // match wins, so the text must be specific enough.
            var line = Screen.Split('\n').FirstOrDefault(l => l.StartsWith("[") && l.Contains(text))
                ?? throw new Xunit.Sdk.XunitException($"No element with '{text}' on the screen:\n{Screen}");
            return int.Parse(Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value);
        }

        public string Tap(string text) => Do($"tap {N(text)}");

        /// <summary>Taps the first list item whose line contains the text.</summary>
        public string Item(string text) => Do("item " + ItemOf(text));

        /// <summary>Picks the first picker item whose line contains the text.</summary>
        public string Pick(string text) => Do("pick " + ItemOf(text));

        string ItemOf(string text)
        {
            // Item rows follow the line of their list or picker, so the last element number seen
            // above a row is its owner.
            var owner = 0;
            foreach (var line in Screen.Split('\n'))
            {
                var element = Regex.Match(line, @"^\[(\d+)\]");
                // The optional ">" marks the selected row.
                var item = Regex.Match(line, @"^\s+>?\s*(\d+)\. (.*)$");
                if (element.Success) owner = int.Parse(element.Groups[1].Value);
                else if (item.Success && item.Groups[2].Value.Contains(text)) return $"{owner} {item.Groups[1].Value}";
            }
            throw new Xunit.Sdk.XunitException($"No item with '{text}' on the screen:\n{Screen}");
        }

        public string Type(string text, string value) => Do($"type {N(text)} {value}");

        public string Enter(string text, string value)
        {
            // The number is taken once, since typing changes the entry's line and N would no
            // longer find it by the same text.
            var n = N(text);
            Do($"type {n} {value}");
            return Do($"enter {n}");
        }

        /// <summary>Navigates from the current page, as a view model would.</summary>
        public string Navigate(string name, INavigationParameters parameters)
        {
            // The navigation task is not awaited here; WaitIdle lets it finish before the screen
            // is read.
            _platform.Dispatcher.Invoke(() => ContainerLocator.Container.Resolve<INavigationService>().NavigateAsync(name, parameters));
            _platform.WaitIdle();
            return Screen = _platform.Screen();
        }

        /// <summary>Builds an element on the UI thread and shows a page as the main page; returns the page's title line.</summary>
        public string Show(Func<object> create)
        {
            object element = null;
            _platform.Dispatcher.Invoke(() => element = create());
            _platform.WaitIdle();
            if (element is not Xamarin.Forms.Page page) return null;
            _platform.Dispatcher.Invoke(() => Xamarin.Forms.Application.Current.MainPage = page);
            Screen = _platform.Screen();
            // The title line reads "=== Title ===", or "===" alone for a page without a title,
            // which gives "".
            return Screen.Split('\n')[0].Trim('=', ' ');
        }

        public void Dispose()
        {
            _platform.Dispose();
            _server.StopAsync().GetAwaiter().GetResult();
            // The settings folder is removed last, once the app and server have stopped.
            Directory.Delete(_home, true);
        }
    }
}
