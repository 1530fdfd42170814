/*
 * Three ventilation codes implementing IVentilation, starting empty, with a shared Ignore value
 * and Text built by FormatHelper.VentilText.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class Ventilation : IVentilation
{
    public string CodeVentil1 { get; set; } = string.Empty;
    public string CodeVentil2 { get; set; } = string.Empty;
    public string CodeVentil3 { get; set; } = string.Empty;

    /// <summary>
    /// Shared by all callers with all three codes set to ProxyBase.IgnoreParamValue; changing its
    /// properties affects every later use.
    /// </summary>
    public static readonly Ventilation Ignore = new() { CodeVentil1 = ProxyBase.IgnoreParamValue, CodeVentil2 = ProxyBase.IgnoreParamValue, CodeVentil3 = ProxyBase.IgnoreParamValue };

    public string Text => AppHelpers.FormatHelper.VentilText(CodeVentil1, CodeVentil2, CodeVentil3);
}
