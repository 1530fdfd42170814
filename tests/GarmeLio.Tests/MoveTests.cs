/*
 * Runs stock moves from the article page: a quantity, a source casier, a destination, then
 * confirmation. Results are checked on the screens and in the quantities the server's store keeps.
 * Moving prepares a device already on the source page, and QuCas reads a casier's quantity back
 * from the store. Casiers are found by scanned or typed barcode, from the article's casier list,
 * or through a browse page, and the destination refuses the source casier. Two more tests adjust
 * one casier's quantity and default, and refresh after the store changes.
 */
using System.Linq;
using GalreVikApi;
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>Stock moves: source and destination casiers, confirmation, change a casier's stock.</summary>
    public class MoveTests
    {
        /// <summary>
        /// The quantity entry is the element right after the line containing "] Quantité", hence N
        /// plus 1. The caller disposes the device.
        /// </summary>
        static Device Moving(string reference, int qu)
        {
            var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", reference);
            device.Do($"type {device.N("] Quantité") + 1} {qu}");
            device.Tap("button Suivant");
            return device;
        }

        /// <summary>
        /// Adds up every stock line of the article in that stock and casier, so lines that differ
        /// only in lot key count together.
        /// </summary>
        static decimal QuCas(Device device, string reference, string codeStock, string codeCasier)
        {
            var article = device.Store.ArticleByRef(reference);
            return device.Store.StockLines.Where(l => l.IdArticle == article.Id && l.CodeStock == codeStock && l.CodeCasier == codeCasier).Sum(l => l.QuCas);
        }

        [Fact]
        public void Source_casier_by_barcode_list_or_browse()
        {
            using var device = Moving("VIS-M6", 5);
            Assert.Contains("=== Départ : ===", device.Screen);
            Assert.Contains("] Vis métal M6x20", device.Screen);
            // An unknown casier code beeps and stays on the source page with a message.
            device.Do("scan CAS99");
            Assert.Contains("Casier inconnu : CAS99", device.Screen);
            Assert.Contains("(beep)", device.Output);

            // Picking the 01 | B1 line fills stock and casier into separate elements. The trailing
            // "\n[" checks that each value ends its own line.
            device.Item("01 | B1");
            Assert.Contains("] 01\n[", device.Screen);
            Assert.Contains("] B1\n[", device.Screen);
            device.Tap("button Suivant");
            Assert.Contains("=== Destination : ===", device.Screen);
            device.Do("back");

            // The browse page, filtered on 02, drops A1; picking C2 returns to Départ with that
            // casier.
            device.Tap("button ...");
            Assert.Contains("=== Sélectionner un casier ===", device.Screen);
            device.Enter("(Filtrer)", "02");
            Assert.DoesNotContain("| A1", device.Screen);
            device.Item("C2");
            Assert.Contains("=== Départ : ===", device.Screen);
            Assert.Contains("] C2\n[", device.Screen);

            // Entering a casier barcode goes straight to the destination page without tapping
            // Suivant.
            device.Enter("(Code barres du casier)", "CAS01A1");
            Assert.Contains("=== Destination : ===", device.Screen);
        }

        [Fact]
        public void Destination_refuses_the_source_casier()
        {
            using var device = Moving("VIS-M6", 5);
            device.Enter("(Code barres du casier)", "CAS01A1");
            // The source is now 01 A1, so scanning the same code as destination is refused with a
            // beep.
            device.Do("scan CAS01A1");
            Assert.Contains("Casier de départ et le casier de destination sont identiques", device.Screen);
            Assert.Contains("(beep)", device.Output);
            device.Enter("(Code barres du casier)", "CAS404");
            Assert.Contains("Casier inconnu : CAS404", device.Screen);

            // picked from the list after another casier: the destination is cleared again
            device.Item("01 | B1");
            Assert.Contains("] B1\n[", device.Screen);
            device.Item("01 | A1");
            Assert.Contains("identiques", device.Screen);
            Assert.DoesNotContain("] B1\n[", device.Screen);
            Assert.Contains("button Suivant (disabled)", device.Screen);
        }

        [Fact]
        public void Confirm_moves_the_quantity()
        {
            using var device = Moving("VIS-M6", 5);
            device.Enter("(Code barres du casier)", "CAS01A1");
            // A destination entered by barcode goes straight to the confirmation page.
            device.Enter("(Code barres du casier)", "CAS02C2");
            Assert.Contains("=== Confirmation ===", device.Screen);
            Assert.Contains("] 01 • A1", device.Screen);
            Assert.Contains("] 02 • C2", device.Screen);
            Assert.Contains("] Vis métal M6x20", device.Screen);
            Assert.Contains("] 5\n", device.Screen);

            // Confirming returns to an empty article page. A1 falls from 115 to 110, and C2 shows
            // the 5 moved.
            device.Tap("button Confirmer");
            Assert.Contains("=== Article ===", device.Screen);
            Assert.Contains("list (empty)", device.Screen);
            device.Enter("(Rechercher un article)", "VIS-M6");
            Assert.Contains("01 | A1 | check.png | 110", device.Screen);
            Assert.Contains("02 | C2 | 5", device.Screen);
            // Back from the article page now leads to the stock moves page.
            device.Do("back");
            Assert.Contains("=== Mouvement de stocks ===", device.Screen);
        }

        [Fact]
        public void Change_a_casiers_stock_and_default()
        {
            using var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", "VIS-M6");
            // Tapping a casier line opens its adjustment, starting at the quantity 30 with the
            // default switch off.
            device.Item("01 | B1");
            Assert.Contains("=== Ajustement ===", device.Screen);
            Assert.Contains("] 01 • B1", device.Screen);
            Assert.Contains("entry \"30\"", device.Screen);
            Assert.Contains("switch off", device.Screen);
            device.Tap("button +");
            // After + the entry reads 31, so it is found by that text. 42 replaces the value, and
            // the toggle turns the default on.
            device.Type("entry \"31\"", "42");
            device.Do($"toggle {device.N("switch")}");
            device.Tap("button OK");

            Assert.Contains("=== VIS-M6 ===", device.Screen);
            Assert.Contains("01 | B1 | check.png | 42", device.Screen);
            // The store holds 42, so the quantity is set, not added, and B1 becomes the article's
            // default casier.
            Assert.Equal(42, QuCas(device, "VIS-M6", "01", "B1"));
            Assert.Equal("B1", device.Store.ArticleByRef("VIS-M6").CodeCasierDef);

            // a fractional quantity is shown and kept as it is
            device.Store.SetQuantity(device.Store.ArticleByRef("VIS-M6"), LotKey.Of("", "", "", "", ""), "01", "B1", 2.5m);
            device.Do("refresh");
            device.Item("01 | B1");
            Assert.Contains("entry \"2.5\"", device.Screen);
            device.Tap("button OK");
            Assert.Equal(2.5m, QuCas(device, "VIS-M6", "01", "B1"));
        }

        [Fact]
        public void Refresh_reloads_the_casiers_stock()
        {
            using var device = Moving("VIS-M8", 1);
            // On the source page, refresh reloads the casier stock, so C1 shows the 9 set in the
            // store.
            device.Store.SetQuantity(device.Store.ArticleByRef("VIS-M8"), LotKey.Of("", "", "", "", ""), "02", "C1", 9);
            device.Do("refresh");
            Assert.Contains("02 | C1 | 9", device.Screen);
        }
    }
}
