namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Référence article avec ses ventilations
    /// </summary>
    public interface IArtRefVentil : IRefArticle, IVentilation
    {
    }

    /// <summary>
    /// Référence article avec ses ventilations et son numéro de série/numéro de lot
    /// </summary>
    public interface IArtRefVentilLot : IArtRefVentil, IVentilLot
    {
    }
}
