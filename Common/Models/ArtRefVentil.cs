/*
 * Value type holding an article reference and three ventilation codes; in default(ArtRefVentil)
 * all four strings are null.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public struct ArtRefVentil : IArtRefVentil
{
    public string RefArticle { get; set; }
    public string CodeVentil1 { get; set; }
    public string CodeVentil2 { get; set; }
    public string CodeVentil3 { get; set; }
}
