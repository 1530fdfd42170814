using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>Every page, view and resource dictionary of both assemblies loads its XAML.</summary>
    public class XamlTests
    {
        [Fact]
        public void Every_xaml_loads_and_pages_show_their_bound_title()
        {
            using var device = new Device();
            // XAML-backed classes are taken to be those with a private instance
            // InitializeComponent and a parameterless constructor, in both assemblies.
            var types = new[] { typeof(App), typeof(SOLRELIO.GalreVik.Mobile.Common.CommonApp) }
                .SelectMany(t => t.Assembly.GetTypes())
                .Where(t => t.GetMethod("InitializeComponent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) != null
                    && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            // The floor keeps the test from passing if the filter finds nothing.
            Assert.True(types.Count >= 25, $"{types.Count} XAML classes");

            foreach (var type in types)
            {
                // Creating each one loads its XAML. Show returns the bound title.
                var title = device.Show(() => Activator.CreateInstance(type));
                // ErrorPage has no view model; these two take their title from the navigation
                if (typeof(ContentPage).IsAssignableFrom(type) && !new[] { "ErrorPage", "AssociateCodeBarPage", "CreateArticlePage" }.Contains(type.Name))
                    Assert.False(string.IsNullOrEmpty(title), type.Name + " has no bound title");
            }
        }
    }
}
