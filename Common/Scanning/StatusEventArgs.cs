using System;

namespace SOLRELIO.GalreVik.Mobile.Common.Scanning
{
    /// <summary>
    /// Données d'une lecture du scanner
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        /// <summary>
        /// Code barre lu
        /// </summary>
        public string BarCodeData { get; }

        /// <summary>
        /// The data is kept as read, with no trimming or check.
        /// </summary>
        public StatusEventArgs(string barCodeData)
        {
            BarCodeData = barCodeData;
        }
    }
}
