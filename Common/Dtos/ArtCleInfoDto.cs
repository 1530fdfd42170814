/*
 * Links a key string Cle, empty by default, to an article through IdArticle.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Dtos;
public class ArtCleInfoDto
{
    public Guid Id { get; set; }
    public Guid IdArticle { get; set; }
    public string Cle { get; set; } = string.Empty;
}
