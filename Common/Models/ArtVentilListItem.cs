/*
 * List row for one article ventilation, with strings that start null.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArtVentilListItem
{
    public Guid Id { get; set; }
    public string RefArticle { get; set; }
    public string CodeVentil1 { get; set; }
    public string CodeVentil2 { get; set; }
    public string CodeVentil3 { get; set; }
    public string Libelle { get; set; }
    public string FreeInfo { get; set; }
    public string ExtraInfo { get; set; }


    /// <summary>
    /// Recomputed on each read from the three codes through FormatHelper.VentilText, so it follows
    /// later changes to them.
    /// </summary>
    public string VentilText => AppHelpers.FormatHelper.VentilText(CodeVentil1, CodeVentil2, CodeVentil3);
}
