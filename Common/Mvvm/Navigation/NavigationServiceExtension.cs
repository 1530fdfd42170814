using Prism.Navigation;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation
{
    /// <summary>
    /// Extension class to `INavigationService` interface.
    /// </summary>
    public static class NavigationServiceExtension
    {
        /// <summary>
        /// Navigates forward to a view, throws on navigation error.
        /// </summary>
        public static async Task<INavigationResult> Navigate2Async(this INavigationService navigationService, string viewName, INavigationParameters parameters = null)
        {
            // Pushes onto the current stack, neither modal nor animated.
            INavigationResult result = await navigationService.NavigateAsync(viewName, parameters, false, false);
            // A failed navigation is thrown instead of being returned, so callers never see an
            // unsuccessful result.
            if (!result.Success)
            {
                throw result.Exception;
            }
            return result;
        }

        /// <summary>
        /// Navigates to a specific view (replaces the whole navigation history), throws on navigation error.
        /// </summary>
        public static async Task<INavigationResult> Navigate2AbsAsync(this INavigationService navigationService, string viewName, INavigationParameters parameters = null)
        {
            // The leading "/" makes this an absolute navigation that replaces the whole history.
            INavigationResult result = await navigationService.NavigateAsync("/" + viewName, parameters, false, false);
            if (!result.Success)
            {
                throw result.Exception;
            }
            return result;
        }

        /// <summary>
        /// Navigates to a new NavigationPage with its destination page, throws on navigation error.
        /// </summary>
        public static async Task<INavigationResult> Navigate2NewRootAsync(this INavigationService navigationService, string viewName, INavigationParameters parameters = null)
        {
            // The destination is wrapped in a new NavigationPage, which is only possible when
            // "NavigationPage" is registered for navigation.
            INavigationResult result = await navigationService.NavigateAsync("/NavigationPage/" + viewName, parameters, false, false);
            if (!result.Success)
            {
                throw result.Exception;
            }
            return result;
        }

        /// <summary>
        /// Navigates to a modal page, throws on navigation error.
        /// </summary>
        public static async Task<INavigationResult> Navigate2ModalAsync(this INavigationService navigationService, string viewName, INavigationParameters parameters = null)
        {
            // The only variant that navigates modally; it is still not animated.
            INavigationResult result = await navigationService.NavigateAsync(viewName, parameters, true, false);
            if (!result.Success)
            {
                throw result.Exception;
            }
            return result;
        }
    }
}
