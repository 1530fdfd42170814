/*
 * Route names, each built from its member name plus a suffix, so AssociateCodeBar gives
 * "AssociateCodeBarPage".
 */
namespace SOLRELIO.GalreVik.Mobile.Common
{
    public static class ViewNames
    {
        public const string AssociateCodeBar = nameof(AssociateCodeBar) + "Page";
        public const string BrowseArticles = nameof(BrowseArticles) + "Page";
        public const string BrowseCasiers = nameof(BrowseCasiers) + "Page";
        public const string CreateArticle = nameof(CreateArticle) + "Page";

        /// <summary>
        /// The View entries open as modal dialogs through the dialog service, not through page
        /// navigation.
        /// </summary>
        public const string ElementVentilPicker = nameof(ElementVentilPicker) + "View";
        public const string EditSerialLot = nameof(EditSerialLot) + "View";
        public const string EditVentil = nameof(EditVentil) + "View";
    }
}
