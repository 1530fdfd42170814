/*
 * Full record for one casier in the stock given by IdStock and CodeStock, with its codes, label,
 * barcode, Glyphs, disabled flag and creation and update times; CasierListItemDto carries a subset
 * of these fields.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Dtos;
public class CasierDto
{
    public Guid Id { get; set; }
    public Guid IdStock { get; set; }
    public string CodeStock { get; set; }
    public string CodeCasier { get; set; }
    public string Libelle { get; set; }
    public string CodeBar { get; set; }
    public string Glyphs { get; set; }
    public int? InvGroupIdClo { get; set; }
    public bool Disabled { get; set; }

    public DateTime DateCreation { get; set; }
    public DateTime DateMaj { get; set; }
}
