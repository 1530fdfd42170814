/*
 * Holds one stock and casier balance for a lot or serial number, and computes the quantity left in
 * the casier.
 */
using SOLRELIO.GalreVik.Mobile.Common.Models;

namespace GarmeLio.Models
{
    public class CasierSerialQuStock
    {
        public string CodeStock { get; set; }
        public string CodeCasier { get; set; }
        public string NumLot { get; set; }
        public string NumSerie { get; set; }
        public bool IsDefault { get; set; }
        public decimal QuStock { get; set; }
        public decimal QuPrep { get; set; }
        public decimal QuPret { get; set; }
        public decimal QuCas
        {
            // Subtracts both QuPrep and QuPret from stock, for example 10 - 3 - 2 = 5; nothing
            // stops the result from going below zero.
            get { return QuStock - QuPrep - QuPret; }
        }
    }
}
