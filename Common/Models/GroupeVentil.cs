/*
 * A ventilation group with up to three natures, each of which may be null under the disabled
 * nullable context.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
#nullable disable
public class GroupeVentil
{
    public Guid Id { get; set; }
    public string Libelle { get; set; } = string.Empty;
    public NatureVentil NatureVentil1 { get; set; }
    public NatureVentil NatureVentil2 { get; set; }
    public NatureVentil NatureVentil3 { get; set; }

    /// <summary>
    /// Each HasVentilN is true only when the matching nature is set, so a group can use fewer than
    /// three.
    /// </summary>
    public bool HasVentil1 => NatureVentil1 != null;
    public bool HasVentil2 => NatureVentil2 != null;
    public bool HasVentil3 => NatureVentil3 != null;
}
#nullable enable
