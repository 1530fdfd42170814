/*
 * StockCasier with an IsDefault flag and four stock quantities that start at zero.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class StockCasierQu : StockCasier
{
    public bool IsDefault { get; set; }
    public decimal QuStock { get; set; }
    public decimal QuPrep { get; set; }
    public decimal QuPret { get; set; }
    public decimal QuCas { get; set; }
}
