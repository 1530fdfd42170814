// The phone platform's part of GarmeLio, on the text platform: the platform services the app takes
// from DependencyService, the platform initializer (IAppInfo), then the App itself.
using System;
using System.IO;
using Prism;
using Prism.Ioc;
using SOLRELIO.GalreVik.Mobile.Common.Audio;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;
using SOLRELIO.Sys;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;

namespace GarmeLio.Example
{
    public static class Phone
    {
        /// <summary>Starts the app on a text platform writing to <paramref name="output"/>; `scan CODE` reads a barcode.</summary>
        public static TextPlatform Start(TextWriter output)
        {
            // One Scanner serves both as the registered IScannerService and as the handler of the
            // text platform's scan command, so a typed scan line reaches whatever subscribed to
            // the service's event.
            var scanner = new Scanner();
            // Services go into DependencyService before platform.Start receives the App factory,
            // so they are present whenever that factory builds the App.
            DependencyService.RegisterSingleton<IAudio>(new Audio(output));
            DependencyService.RegisterSingleton<IScannerService>(scanner);
            DependencyService.RegisterSingleton<IEnvironmentService>(new EnvironmentService());

            var platform = new TextPlatform(output);
            platform.AddCommand("scan", scanner.Scan);
            platform.Start(() => new App(new PlatformInitializer()));
            return platform;
        }

        /// <summary>
        /// Adds IAppInfo, built from the App's assembly, to the container registry handed to
        /// RegisterTypes.
        /// </summary>
        class PlatformInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IContainerRegistry containerRegistry)
                => containerRegistry.RegisterInstance<IAppInfo>(new AppInfoImplementation(typeof(App).Assembly));
        }

        class Audio : IAudio
        {
            readonly TextWriter _output;

            public Audio(TextWriter output) => _output = output;

            /// <summary>
            /// Reports true on every call; the sound shows up as a (beep) line on the output.
            /// </summary>
            public bool Beep()
            {
                _output.WriteLine("(beep)");
                return true;
            }
        }

        class Scanner : IScannerService
        {
            /// <summary>
            /// Starts false, so scans typed before Enable are dropped.
            /// </summary>
            bool _enabled;

            public event EventHandler<StatusEventArgs> OnScanDataCollected;

            public void Scan(string code)
            {
                // Codes are trimmed before delivery, so scanning "  A12 " raises the event with
                // "A12"; while disabled the code is discarded, and with no subscriber nothing is
                // raised.
                if (_enabled) OnScanDataCollected?.Invoke(this, new StatusEventArgs(code.Trim()));
            }

            public void Read() { }

            public void Enable() => _enabled = true;

            public void Disable() => _enabled = false;

            public void SetConfig(IScannerConfig scannerConfig) { }
        }

        class EnvironmentService : IEnvironmentService
        {
            public string MachineName => Environment.MachineName;
        }
    }
}
