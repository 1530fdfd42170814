/*
 * Fields for a short article creation: CodeBar with its IsCodeBarLot flag, RefArtFou, RefArtFab,
 * Libelle, an optional IdGroupeVentil with three ventilation codes, and serial and lot numbers;
 * every string starts empty.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArticleCreateShort
{
    public string CodeBar { get; set; } = string.Empty;
    public bool IsCodeBarLot { get; set; }
    public string RefArtFou { get; set; } = string.Empty;
    public string RefArtFab { get; set; } = string.Empty;
    public string Libelle { get; set; } = string.Empty;
    public Guid? IdGroupeVentil { get; set; }
    public string CodeVentil1 { get; set; } = string.Empty;
    public string CodeVentil2 { get; set; } = string.Empty;
    public string CodeVentil3 { get; set; } = string.Empty;
    public string NumSerie { get; set; } = string.Empty;
    public string NumLot { get; set; } = string.Empty;
}
