/*
 * Drives the article page end to end through Device. Each test starts signed in on the empty
 * article page and acts by typing, tapping, scanning or answering alerts. It then checks the text
 * of the last screen printed, and sometimes the server's store. The tests cover lookups by
 * reference, by lot barcode and by free text, paged browsing, the quantity entry, label printing,
 * and refreshing after the store changes. Each Device starts its own server and settings folder
 * and is disposed at the end of its test.
 */
using System.Linq;
using GalreVikApi;
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>The article page.</summary>
    public class ArticleTests
    {
        [Fact]
        public void Search_by_reference_or_lot_barcode_and_scan_again()
        {
            using var device = Device.OnArticlePage();
            // Enter types into the element whose line contains the placeholder, then sends enter
            // to that same element number, which starts the search.
            device.Enter("(Rechercher un article)", "VIS-M6");
            Assert.Contains("=== VIS-M6 ===", device.Screen);
            Assert.Contains("Vis métal M6x20", device.Screen);
            Assert.Contains("VIS-M6 • F-VM620", device.Screen);
            Assert.Contains("01 | A1 | check.png | 115", device.Screen);
            Assert.Contains("] pce", device.Screen);

            // A lot's barcode opens that lot's article with the lot shown and the quantity at 1.
            // Scanning the same code again raises the quantity to 2.
            device.Do("scan 3760123450317");
            Assert.Contains("=== COLLE-PU ===", device.Screen);
            Assert.Contains("Lot : L2401", device.Screen);
            Assert.Contains("entry \"1\"", device.Screen);
            device.Do("scan 3760123450317");
            Assert.Contains("entry \"2\"", device.Screen);
        }

        [Fact]
        public void Search_with_several_or_no_match()
        {
            using var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", "zzz");
            Assert.Contains("Article inconnu : zzz", device.Screen);

            // The beep for an unknown code goes to Output, not to the screen. The alert offers
            // three answers, and Annuler leaves the article page with no alert left.
            device.Do("scan 3760123450997");
            Assert.Contains("(beep)", device.Output);
            Assert.Contains("[Associer à un article existant] [Créer un article] [Annuler]", device.Screen);
            device.Do("answer Annuler");
            Assert.Contains("=== Article ===", device.Screen);
            Assert.DoesNotContain("--- alert ---", device.Screen);
            // Leaving this alert with back instead of an answer must also land on the article
            // page.
            device.Do("scan 3760123450980");
            device.Do("back");
            Assert.Contains("=== Article ===", device.Screen);

            // Text matching several articles opens the selection page. Counting lines that contain
            // "| Vis " pins exactly three matches.
            device.Enter("(Rechercher un article)", "vis");
            Assert.Contains("=== Sélectionner un article ===", device.Screen);
            Assert.Equal(3, device.Screen.Split('\n').Count(l => l.Contains("| Vis ")));
        }

        [Fact]
        public void Browse_articles_by_pages_filter_and_pick()
        {
            using var device = Device.OnArticlePage();
            // The first page shows items 1 to 100. A more command on the list's element number
            // loads the rest, up to item 119.
            device.Tap("button ...");
            Assert.Contains("100. RON-", device.Screen);
            Assert.DoesNotContain("101. ", device.Screen);
            device.Do($"more {device.N("list")}");
            Assert.Contains("119. VIS-M8", device.Screen);

            // Filtering numbers the list from 1 again. Item taps the first list line containing
            // the text, which returns to the article page with that article.
            device.Enter("(Filtrer)", "bois");
            Assert.Contains("1. VIS-BOIS", device.Screen);
            device.Item("VIS-BOIS");
            Assert.Contains("=== VIS-BOIS ===", device.Screen);
            Assert.Contains("02 | C2 | check.png | 60", device.Screen);
        }

        [Fact]
        public void Quantity_then_next()
        {
            using var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", "VIS-M6");
            Assert.Contains("button Suivant (disabled)", device.Screen);
            // The quantity stops at 0. Suivant stays disabled while it is 0, and with 5 it leads
            // to the source casier page.
            device.Tap("button -");
            Assert.Contains("entry \"0\"", device.Screen);
            device.Tap("button +");
            device.Tap("button +");
            Assert.Contains("entry \"2\"", device.Screen);
            // The entry is found by its current text, so each Type names the value the entry shows
            // at that moment.
            device.Type("entry \"2\"", "0");
            Assert.Contains("button Suivant (disabled)", device.Screen);
            device.Type("entry \"0\"", "5");
            device.Tap("button Suivant");
            Assert.Contains("=== Départ : ===", device.Screen);
        }

        [Fact]
        public void Print_label_then_refresh()
        {
            using var device = Device.OnArticlePage();
            device.Enter("(Rechercher un article)", "VIS-M8");
            device.Tap("menu Imprimer une étiquette");
            Assert.Contains("L'étiquette a été imprimée.", device.Screen);
            device.Do("answer OK");
            // The job's Keys holds the article's id as text, which GalreVikStore.IdOf computes
            // from the kind and the reference.
            var job = Assert.Single(device.Store.PrintJobs);
            Assert.Equal(GalreVikStore.IdOf("article", "VIS-M8").ToString(), job.Keys);

            var article = device.Store.ArticleByRef("VIS-M8");
            // Stock set directly in the store, with all five LotKey parts empty, shows on the page
            // only after refresh.
            device.Store.SetQuantity(article, LotKey.Of("", "", "", "", ""), "02", "C1", 7);
            device.Do("refresh");
            Assert.Contains("02 | C1 | 7", device.Screen);
        }
    }
}
