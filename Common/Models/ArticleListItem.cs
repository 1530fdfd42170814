/*
 * Article list row implementing IArticleKeyAttrib, with the same core fields as ArticleListItemDto
 * plus the FreeInfo and ExtraInfo display strings.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArticleListItem : IArticleKeyAttrib
{
    /// <summary>
    /// True exactly when IdGroupeVentil has a value.
    /// </summary>
    public bool IsVentil => IdGroupeVentil.HasValue;

    #region IArticleKeyAttrib Members

    public Guid Id { get; set; }
    public int IdePos { get; set; }

    public string RefArticle { get; set; }
    public Guid? IdGroupeVentil { get; set; }

    public bool NumSerieRequis { get; set; }
    public bool NumLotRequis { get; set; }
    public bool GererDLC { get; set; }
    
    public string Libelle { get; set; }
    public decimal? PrixVente1 { get; set; }
    public bool Disabled { get; set; }
    public decimal QuStock { get; set; }
    public decimal QuCas { get; set; }
    public string FreeInfo { get; set; }
    public string ExtraInfo { get; set; }

    #endregion

    #region IArticleKey

    /// <summary>
    /// Read-only alias of Id, so the two can never differ.
    /// </summary>
    public Guid IdArticle => Id;

    #endregion

}
