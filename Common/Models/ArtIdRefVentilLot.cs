/*
 * Concrete IArtIdRefVentilLot holding an article id and reference, three ventilation codes and
 * serial and lot numbers; strings start empty, and the second constructor copies every field from
 * another instance.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArtIdRefVentilLot : IArtIdRefVentilLot
{
    public Guid IdArticle { get; set; }
    public string RefArticle { get; set; } = string.Empty;
    public string CodeVentil1 { get; set; } = string.Empty;
    public string CodeVentil2 { get; set; } = string.Empty;
    public string CodeVentil3 { get; set; } = string.Empty;
    public string NumSerie { get; set; } = string.Empty;
    public string NumLot { get; set; } = string.Empty;



    public ArtIdRefVentilLot() { }

    /// <summary>
    /// With a null source, IdArticle becomes Guid.Empty and every string becomes null, because
    /// these assignments run after the empty-string initializers.
    /// </summary>
    public ArtIdRefVentilLot(IArtIdRefVentilLot artLot)
    {
        IdArticle = artLot != null ? artLot.IdArticle : default;
        RefArticle = artLot != null ? artLot.RefArticle : default;
        CodeVentil1 = artLot != null ? artLot.CodeVentil1 : default;
        CodeVentil2 = artLot != null ? artLot.CodeVentil2 : default;
        CodeVentil3 = artLot != null ? artLot.CodeVentil3 : default;
        NumSerie = artLot != null ? artLot.NumSerie : default;
        NumLot = artLot != null ? artLot.NumLot : default;
    }
}
