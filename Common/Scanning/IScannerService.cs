using System;

namespace SOLRELIO.GalreVik.Mobile.Common.Scanning
{
    /// <summary>
    /// Service de scanner
    /// </summary>
    public interface IScannerService
    {
        /// <summary>
        /// Evénement déclenché à chaque lecture réussi
        /// </summary>
        event EventHandler<StatusEventArgs> OnScanDataCollected;

        /// <summary>
        /// LA lecture d'un code barre
        /// </summary>
        void Read();

        /// <summary>
        /// Active le scanner
        /// </summary>
        void Enable();

        /// <summary>
        /// Désactive le scanner
        /// </summary>
        void Disable();

        /// <summary>
        /// Défini la configuration pour le service scanner
        /// </summary>
        /// <param name="scannerConfig">Classe configuration de données</param>
        void SetConfig(IScannerConfig scannerConfig);
    }

    /// <summary>
    /// Type de déclenchement
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// Names the trigger kind; no member of IScannerService takes a TriggerType.
        /// </summary>
        HARD,
        SOFT
    }
}
