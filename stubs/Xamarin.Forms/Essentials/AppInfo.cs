// Stand-in for Xamarin.Essentials: the application's information (IAppInfo), read from the entry assembly.
using System;
using System.Reflection;

namespace Xamarin.Essentials.Interfaces
{
    public interface IAppInfo
    {
        string PackageName { get; }
        string Name { get; }
        string VersionString { get; }
        Version Version { get; }
        string BuildString { get; }
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : Interfaces.IAppInfo
    {
        readonly Assembly _assembly;

        /// <summary>
        /// Values come from the entry assembly, whereas Xamarin.Essentials reads the platform's
        /// installed package metadata.
        /// </summary>
        public AppInfoImplementation() : this(Assembly.GetEntryAssembly()) { }
        public AppInfoImplementation(Assembly assembly) => _assembly = assembly;

        public string PackageName => _assembly.GetName().Name;
        public string Name => _assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? PackageName;
        public Version Version => _assembly.GetName().Version;
        public string VersionString => Version.ToString(3);
        public string BuildString => Version.Revision.ToString();
    }
}
