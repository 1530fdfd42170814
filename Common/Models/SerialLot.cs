/*
 * Serial and lot pair implementing ISerialLot, with both numbers starting empty.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class SerialLot : ISerialLot
{
    public string NumSerie { get; set; } = string.Empty;
    public string NumLot { get; set; } = string.Empty;

    /// <summary>
    /// One instance shared by all callers with both fields set to ProxyBase.IgnoreParamValue;
    /// setting its properties affects every later use.
    /// </summary>
    public static readonly SerialLot Ignore = new() { NumSerie = ProxyBase.IgnoreParamValue, NumLot = ProxyBase.IgnoreParamValue };
}
