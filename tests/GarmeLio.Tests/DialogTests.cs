/*
 * Exercises the dialogs that an article search opens: the ventilation pickers, one per nature, and
 * the serial or lot dialog. Each one is checked by what the article page shows afterwards. Search
 * opens the article page and searches one text. The casier lines shown always belong to the
 * current choice, so changing the ventilation or the serial changes them.
 */
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>Ventilation and serial/lot dialogs.</summary>
    public class DialogTests
    {
        /// <summary>
        /// The returned Device is not disposed here; each caller wraps it in using.
        /// </summary>
        static Device Search(string text)
        {
            var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", text);
            return device;
        }

        [Fact]
        public void Pick_one_element_per_nature_or_cancel()
        {
            using var device = Search("TSHIRT");
            // The pickers come one after the other: Couleur shows only after Taille is picked.
            Assert.Contains("picker Taille", device.Screen);
            device.Pick("M");
            Assert.Contains("picker Couleur", device.Screen);
            device.Pick("BLEU");
            Assert.Contains("T-shirt de travail • M • BLEU", device.Screen);
            Assert.Contains("01 | B1 | check.png | 8", device.Screen);
            Assert.Contains("02 | C1 | 4", device.Screen);

            // Back from the ventilation dialog closes the modal without a choice, and a later
            // search still works.
            device.Enter("(Rechercher un article)", "TSHIRT");
            device.Do("back");
            Assert.DoesNotContain("--- modal ---", device.Screen);
            device.Enter("(Rechercher un article)", "VIS-M6");
            Assert.Contains("=== VIS-M6 ===", device.Screen);
        }

        [Fact]
        public void Change_ventilation_and_the_stock_follows()
        {
            using var device = Search("TSHIRT");
            device.Pick("M");
            device.Pick("BLEU");
            // The change dialog starts from the current choice, with Couleur on BLEU, so picking
            // only ROUGE keeps size M.
            device.Tap("menu Changer la ventilation");
            Assert.Contains("] TSHIRT", device.Screen);
            Assert.Contains("picker Couleur: BLEU", device.Screen);
            device.Pick("ROUGE");
            device.Tap("button OK");
            Assert.Contains("T-shirt de travail • M • ROUGE", device.Screen);
            // The stock follows the variant: M with ROUGE has 12 in B1 and no line in C1.
            Assert.Contains("01 | B1 | check.png | 12", device.Screen);
            Assert.DoesNotContain("02 | C1", device.Screen);

            // Back after picking L cancels the change: the ventilation stays M • ROUGE and the
            // quantity can still be raised.
            device.Tap("menu Changer la ventilation");
            device.Pick("L");
            device.Do("back");
            Assert.Contains("T-shirt de travail • M • ROUGE", device.Screen);
            device.Tap("button +");
            Assert.Contains("button Suivant", device.Screen);
            Assert.DoesNotContain("button Suivant (disabled)", device.Screen);
        }

        [Fact]
        public void Serial_from_the_list_of_existing_ones()
        {
            using var device = Search("PERC-18V");
            // Picking an existing serial fills the entry, and OK shows only that serial's stock.
            Assert.Contains("Séries existantes", device.Screen);
            device.Item("SN1002");
            Assert.Contains("entry \"SN1002\" (N° de série)", device.Screen);
            device.Tap("button OK");
            Assert.Contains("N° série : SN1002", device.Screen);
            Assert.Contains("01 | A1 | check.png | 1", device.Screen);

            device.Tap("menu Changer le n° de série / lot");
            device.Item("SN1003");
            device.Tap("button OK");
            Assert.Contains("N° série : SN1003", device.Screen);
            Assert.Contains("02 | C1 | 1", device.Screen);
        }

        [Fact]
        public void A_wrong_dlc_stays_in_the_dialog()
        {
            using var device = Search("MASTIC");
            // 24/13/01 has month 13, so it is refused, and the modal stays open with the message.
            device.Type("(DLC", "24/13/01");
            device.Tap("button OK");
            Assert.Contains("DLC invalide : 24/13/01", device.Screen);
            Assert.Contains("--- modal ---", device.Screen);

            // Picking an existing lot replaces the wrong DLC with the lot's own, and OK then
            // closes the dialog.
            device.Item("M27A");
            device.Tap("button OK");
            Assert.Contains("DLC : 27/06/30 • Lot : M27A", device.Screen);
        }
    }
}
