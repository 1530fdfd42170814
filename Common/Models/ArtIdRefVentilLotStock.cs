/*
 * Same article, ventilation and serial/lot key as ArtIdRefVentilLot plus CodeStock and CodeCasier,
 * implementing IArtIdRefVentilLotStock; every string starts empty, and there is no copy
 * constructor.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArtIdRefVentilLotStock : IArtIdRefVentilLotStock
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
}
