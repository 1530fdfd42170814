using Prism.Services.Dialogs;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common.Mvvm.Dialogs
{
    /// <summary>
    /// Extension class to `IDialogService` interface.
    /// </summary>
    public static class DialogServiceExtentions
    {
        /// <summary>
        /// Shows a dialog, throws on error.
        /// </summary>
        public static async Task<IDialogResult> ShowDialog2Async(this IDialogService dialogService, string name, IDialogParameters parameters = null)
        {
            IDialogResult result = await dialogService.ShowDialogAsync(name, parameters);
            // A dialog error is raised as an exception, so callers only check for a cancel.
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            return result;
        }
    }
}
