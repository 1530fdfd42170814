// Stand-in for the Xamarin Community Toolkit: its initializer (nothing to set up without a real platform).
using System;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        [Obsolete]
        public static void Init() { }
    }
}
