namespace SOLRELIO.GalreVik.Mobile.Common.Scanning
{
    /// <summary>
    /// Configuration du service scanner (propre à chaque plateforme)
    /// </summary>
    public interface IScannerConfig
    {
    }
}
