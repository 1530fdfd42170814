/*
 * Keeps an IVentilation's three codes in one form: Normalize rewrites them in place through
 * ToUpperOrEmpty and returns the same object, and SetVentil copies codes in with the same
 * conversion.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Extensions;
public static class IVentilationExtensions
{
    public static IVentilation Normalize(this IVentilation ventil)
    {
        ventil.CodeVentil1 = ventil.CodeVentil1.ToUpperOrEmpty();
        ventil.CodeVentil2 = ventil.CodeVentil2.ToUpperOrEmpty();
        ventil.CodeVentil3 = ventil.CodeVentil3.ToUpperOrEmpty();
        return ventil;
    }

    /// <summary>
    /// A null source passes three nulls, so all of the target's codes are overwritten with what
    /// ToUpperOrEmpty returns for null.
    /// </summary>
    public static void SetVentil(this IVentilation artLot, IVentilation ventil) => SetVentil(artLot, ventil?.CodeVentil1, ventil?.CodeVentil2, ventil?.CodeVentil3);
    public static void SetVentil(this IVentilation ventil, string codeVentil1, string codeVentil2, string codeVentil3)
    {
        ventil.CodeVentil1 = codeVentil1.ToUpperOrEmpty();
        ventil.CodeVentil2 = codeVentil2.ToUpperOrEmpty();
        ventil.CodeVentil3 = codeVentil3.ToUpperOrEmpty();
    }
}
