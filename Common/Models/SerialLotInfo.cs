/*
 * Serial and lot pair with four stock quantities; SerialLotText is rebuilt on each read through
 * FormatHelper.SerialLotText with true as third argument, where SerialLotQu passes false.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class SerialLotInfo : ISerialLot
{
    public string NumSerie { get; set; } = string.Empty;
    public string NumLot { get; set; } = string.Empty;
    public decimal QuStock { get; set; }
    public decimal QuPrep { get; set; }
    public decimal QuPret { get; set; }
    public decimal QuCas { get; set; }

    public string SerialLotText => AppHelpers.FormatHelper.SerialLotText(NumSerie, NumLot, true);
}
