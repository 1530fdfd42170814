namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// Calls the obsolete toolkit initializer.
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Calls the initialize.
        /// </summary>
        public void CallInit()
        {
#pragma warning disable CS0612
            // CS0612 is the obsolete-member warning; suppression stays on for the rest of the
            // file.
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
