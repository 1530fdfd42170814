/*
 * List row for a ventilation group with the labels of its three natures; ToString returns Libelle,
 * which may be null.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class GroupeVentilListItem
{
    public Guid Id { get; set; }
    public string Libelle { get; set; }
    public string LibNature1 { get; set; }
    public string LibNature2 { get; set; }
    public string LibNature3 { get; set; }

    public override string ToString() => Libelle;
}
