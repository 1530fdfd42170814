/*
 * SerialLot extended with a GererDLC flag and four stock quantities, plus a display text that
 * depends on that flag.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class SerialLotQu : SerialLot
{
    public bool GererDLC { get; set; }
    public decimal QuStock { get; set; }
    public decimal QuPrep { get; set; }
    public decimal QuPret { get; set; }
    public decimal QuCas { get; set; }


    public string Text
    {
        get
        {
            // With GererDLC set, the text comes from DlcLotText, otherwise from SerialLotText,
            // both with false as third argument.
            if(GererDLC)
                return AppHelpers.FormatHelper.DlcLotText(NumSerie, NumLot, false);
            else
                return AppHelpers.FormatHelper.SerialLotText(NumSerie, NumLot, false);
        }
    }
}
