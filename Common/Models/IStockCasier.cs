namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Clé primaire pour un stock-casier
    /// </summary>
    public interface IStockCasier
    {
        /// <summary>
        /// Stock and casier together form the key; FormatHelper.CasierText renders both.
        /// </summary>
        string CodeStock { get; set; }

        string CodeCasier { get; set; }
    }
}
