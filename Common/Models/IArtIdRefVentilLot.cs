namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Article (id et référence) avec ses ventilations et son numéro de série/numéro de lot
    /// </summary>
    public interface IArtIdRefVentilLot : IArticleKey, IVentilLot
    {
    }

    /// <summary>
    /// Article avec ses ventilations, son numéro de série/numéro de lot et son stock-casier
    /// </summary>
    public interface IArtIdRefVentilLotStock : IArtIdRefVentilLot, IStockCasier
    {
    }
}
