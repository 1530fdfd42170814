/*
 * Stock quantities for one combination of article, ventilation codes, serial, lot, stock and
 * casier; the key fields match ArtIdRefVentilLotStock but the class implements no interface, and
 * the four quantities start at zero.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArtLotStock
{
    public Guid IdArticle { get; set; }
    public string RefArticle { get; set; } = string.Empty;
    public string CodeVentil1 { get; set; } = string.Empty;
    public string CodeVentil2 { get; set; } = string.Empty;
    public string CodeVentil3 { get; set; } = string.Empty;
    public string NumSerie { get; set; } = string.Empty;
    public string NumLot { get; set; } = string.Empty;
    public string CodeStock { get; set; } = string.Empty;
    public string CodeCasier { get; set; } = string.Empty;

    public decimal QuStock { get; set; }
    public decimal QuPrep { get; set; }
    public decimal QuPret { get; set; }
    public decimal QuCas { get; set; }
}
