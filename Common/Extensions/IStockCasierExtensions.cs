/*
 * Normalizes an IStockCasier in place by passing CodeStock and CodeCasier through ToUpperOrEmpty,
 * and returns the same instance so the call can be chained.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Extensions;
public static class IStockCasierExtensions
{
    public static IStockCasier Normalize(this IStockCasier stockCasier)
    {
        stockCasier.CodeStock = stockCasier.CodeStock.ToUpperOrEmpty();
        stockCasier.CodeCasier = stockCasier.CodeCasier.ToUpperOrEmpty();
        return stockCasier;
    }
}
