/*
 * A ventilation nature with its ElementVentil list; Elements has no initializer and stays null
 * until set.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
#nullable disable
public class NatureVentil
{
    public Guid Id { get; set; }
    public string Libelle { get; set; } = string.Empty;
    public IList<ElementVentil> Elements { get; set; }
}
#nullable enable
