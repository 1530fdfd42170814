/*
 * Settings of the current dossier, held by MyAppContext after SetUser; the strings start empty and
 * the numbers at zero.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class DossierInfo
{
    public string NomAbrege { get; set; } = string.Empty;
    public string Denomination { get; set; } = string.Empty;
    public int NbrPos { get; set; }
    public short DecimalesDoc { get; set; }
    /// <summary>
    /// QuFormatter turns this into the quantity number format through FormatHelper.NumFormat.
    /// </summary>
    public short DecimalesQu { get; set; }
    public short DecimalesPU { get; set; }
    public bool UseCodeStock { get; set; }
    public bool UseCodeCasier { get; set; }
    public bool DocCliUseNombreColis { get; set; }
    public bool DocFouUseNombreColis { get; set; }
    public bool UseDpaDocInStock { get; set; }
    public bool UseDpaDocPA { get; set; }
    public int InventWarningQuGapMin { get; set; }
}
