namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Numéro de série/numéro de lot
    /// </summary>
    public interface ISerialLot
    {
        /// <summary>
        /// Numéro de série
        /// </summary>
        string NumSerie { get; set; }

        /// <summary>
        /// Numéro de lot
        /// </summary>
        string NumLot { get; set; }
    }
}
