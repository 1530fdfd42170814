/*
 * Exposes an article reference; IArticleKey adds the article identifier.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    public interface IRefArticle
    {
        string RefArticle { get; }
    }
}
