/*
 * Three ventilation code slots; PickArticleVentils fills only those whose nature the article's
 * group defines.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Ventilation
    /// </summary>
    public interface IVentilation
    {
        string CodeVentil1 { get; set; }
        string CodeVentil2 { get; set; }
        string CodeVentil3 { get; set; }
    }
}
