/*
 * Lighter list form of CasierDto, keeping only Id, IdStock, CodeStock, CodeCasier, Libelle and
 * Disabled.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Dtos;
public class CasierListItemDto
{
    public Guid Id { get; set; }
    public Guid IdStock { get; set; }
    public string CodeStock { get; set; }
    public string CodeCasier { get; set; }
    public string Libelle { get; set; }
    public bool Disabled { get; set; }
}
