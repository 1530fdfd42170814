/*
 * A stock and casier pair for lists, implementing IStockCasier, whose ToString and text properties
 * go through FormatHelper.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class CasierListItem : IStockCasier
{
    /// <summary>
    /// Nullable, so an item can exist without an Id.
    /// </summary>
    public Guid? Id { get; set; }
    public Guid IdStock { get; set; }

    public string CodeStock { get; set; }
    public string CodeCasier { get; set; }

    public override string ToString() => AppHelpers.FormatHelper.CasierText(CodeStock, CodeCasier);

    /// <summary>
    /// Only CodeStock is checked, so an item with a CodeCasier but no CodeStock still counts as
    /// empty.
    /// </summary>
    public bool IsEmpty => string.IsNullOrEmpty(CodeStock);

    public string CodeStockText => AppHelpers.FormatHelper.StockOrCasierText(CodeStock);
    public string CodeCasierText => AppHelpers.FormatHelper.StockOrCasierText(CodeCasier);
}
