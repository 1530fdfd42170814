/*
 * Normalizes and inspects an IVentilLot: Normalize rewrites the three ventilation codes through
 * ToUpperOrEmpty and the serial and lot through GetValueOrEmpty, in place, and the Has checks
 * report which parts are filled.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Extensions;
public static class IVentilLotExtensions
{
    public static IVentilLot Normalize(this IVentilLot ventilLot)
    {
        ventilLot.CodeVentil1 = ventilLot.CodeVentil1.ToUpperOrEmpty();
        ventilLot.CodeVentil2 = ventilLot.CodeVentil2.ToUpperOrEmpty();
        ventilLot.CodeVentil3 = ventilLot.CodeVentil3.ToUpperOrEmpty();
        ventilLot.NumSerie = StringEx.GetValueOrEmpty(ventilLot.NumSerie);
        ventilLot.NumLot = StringEx.GetValueOrEmpty(ventilLot.NumLot);
        return ventilLot;
    }

    /// <summary>
    /// True when any of the three codes is non-null and non-empty; a whitespace-only code counts as
    /// filled. Example: only CodeVentil2 set to "X" gives true.
    /// </summary>
    public static bool HasVentil(this IVentilLot artLot) => !string.IsNullOrEmpty(artLot.CodeVentil1) || !string.IsNullOrEmpty(artLot.CodeVentil2) || !string.IsNullOrEmpty(artLot.CodeVentil3);
    public static bool HasSerialLot(this IVentilLot artLot) => !string.IsNullOrEmpty(artLot.NumSerie) || !string.IsNullOrEmpty(artLot.NumLot);
    /// <summary>
    /// True when either ventilation codes or a serial or lot number are present.
    /// </summary>
    public static bool HasVentilLot(this IVentilLot artLot) => artLot.HasVentil() || artLot.HasSerialLot();
}
