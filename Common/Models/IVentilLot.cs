namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Ventilations et numéro de série/numéro de lot
    /// </summary>
    public interface IVentilLot : IVentilation, ISerialLot
    {
    }
}
