/*
 * Platform beep service, called when an article search finds nothing.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Audio
{
    public interface IAudio
    {
        #region Methods

        bool Beep();

        #endregion Methods
    }
}
