/*
 * What an input does on focus: nothing, clear, or select all.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Behaviors
{
    public enum OnFocusAction
    {
        None,
        Clear,
        SelectAll
    }
}
