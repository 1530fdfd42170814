/*
 * Stock and casier codes implementing IStockCasier, starting empty, with a shared Ignore value and
 * Text built by FormatHelper.CasierText.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class StockCasier : IStockCasier
{
    public string CodeStock { get; set; } = string.Empty;
    public string CodeCasier { get; set; } = string.Empty;

    /// <summary>
    /// Shared by all callers with both codes set to ProxyBase.IgnoreParamValue; changing its
    /// properties affects every later use.
    /// </summary>
    public static readonly StockCasier Ignore = new() { CodeStock = ProxyBase.IgnoreParamValue, CodeCasier = ProxyBase.IgnoreParamValue };

    public string Text => AppHelpers.FormatHelper.CasierText(CodeStock, CodeCasier);
}
