/*
 * Busy flags that separate ordinary work from long-running work.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib
{
    public interface IRunningAware
    {
        bool IsRunning { get; set; }

        bool IsLongRunning { get; set; }
    }
}
