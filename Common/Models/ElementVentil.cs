/*
 * One element of a NatureVentil, whose ToString builds its text from Code and Libelle through
 * FormatHelper.ElementVentilText.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ElementVentil
{
    public Guid Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Libelle { get; set; } = string.Empty;

    public override string ToString() => AppHelpers.FormatHelper.ElementVentilText(Code, Libelle);
}
