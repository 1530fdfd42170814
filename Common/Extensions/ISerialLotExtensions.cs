/*
 * Writes an ISerialLot's serial and lot numbers in place through StringEx.GetValueOrEmpty, so
 * normalizing existing values and copying them from another source go through the same handling.
 */
using SOLRELIO.Sys;

namespace SOLRELIO.GalreVik.Mobile.Common.Extensions;
public static class ISerialLotExtensions
{
    /// <summary>
    /// Mutates the given object and returns that same instance, so the call can be chained.
    /// </summary>
    public static ISerialLot Normalize(this ISerialLot serialLot)
    {
        serialLot.NumSerie = StringEx.GetValueOrEmpty(serialLot.NumSerie);
        serialLot.NumLot = StringEx.GetValueOrEmpty(serialLot.NumLot);
        return serialLot;
    }

    /// <summary>
    /// A null source passes null for both numbers, so the target's fields are still overwritten
    /// with whatever GetValueOrEmpty returns for null.
    /// </summary>
    public static void SetSerialLot(this ISerialLot artLot, ISerialLot serLot) => SetSerialLot(artLot, serLot?.NumSerie, serLot?.NumLot);
    public static void SetSerialLot(this ISerialLot serLot, string numSerie, string numLot)
    {
        serLot.NumSerie = numSerie.GetValueOrEmpty();
        serLot.NumLot = numLot.GetValueOrEmpty();
    }
}
