/*
 * Page names used as navigation keys by the view models. AppHome holds the same string as Home and
 * names the page shown after startup or login.
 */
namespace GarmeLio
{
    /// <summary>
    /// The names of this application's views
    /// </summary>
    public static class ViewNames
    {
        /// <summary>
        /// This is the first page and holds StartViewModel, which routes to Error, Login,
        /// AppSettings or AppHome.
        /// </summary>
        public const string Start = "StartPage";

        public const string Error = "ErrorPage";
        public const string Login = "LoginPage";
        public const string AppSettings = "AppSettingsPage";

        /// <summary>
        /// AppHome below has this same value, so navigating to either name opens the same page.
        /// </summary>
        public const string Home = "HomePage";
        public const string Article = "ArticlePage";
        public const string BrowseArticles = "BrowseArticlesPage";
        public const string CasierFrom = "CasierFromPage";
        public const string CasierTo = "CasierToPage";
        public const string BrowseCasiers = "BrowseCasiersPage";
        public const string Confirmation = "ConfirmationPage";
        public const string ChangeArticleStock = "ChangeArticleStockPage";
        public const string AssociateCodeBar = "AssociateCodeBarPage";
        public const string CreateArticle = "CreateArticlePage";

        /// <summary>
        /// The "Home" view for this application
        /// </summary>
        public const string AppHome = "HomePage";
    }
}
