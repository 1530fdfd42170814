/*
 * Covers article creation, barcode association and the variant browse page through Device.
 * Creation checks its fields before saving: the supplier reference is required and limited to 40
 * characters. Picking a ventilation group adds one picker per nature, and each picker must be set.
 * A scanned unknown barcode leads either to creation with that code prefilled, or to association
 * with an existing article or one of its variants; after that, the code opens that article. The
 * last test navigates straight to the variants page with a prepared list.
 */
using System.Collections.Generic;
using System.Linq;
using GalreVikApi;
using Prism.Ioc;
using Prism.Navigation;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>Create an article, associate a barcode, browse article variants.</summary>
    public class CreateAssociateTests
    {
        [Fact]
        public void Create_article_checks_fields_then_saves()
        {
            using var device = Device.OnArticlePage();
            device.Tap("menu Créer un article");
            device.Tap("button Enregistrer");
            Assert.Contains("Renseignez au moins la réf. fournisseur", device.Screen);

            // 41 characters is one over the limit, and the message shows as soon as the text is
            // typed, before any save.
            device.Type("(Réf. fournisseur)", new string('X', 41));
            Assert.Contains("ne doit pas dépasser 40 caractères", device.Screen);
            device.Type("(Réf. fournisseur)", "GM-42");
            Assert.DoesNotContain("ne doit pas dépasser", device.Screen);
            device.Type("(Libellé)", "Gants de manutention");
            // Picking the group adds its pickers. Saving with them empty names the ventilation
            // that is missing.
            device.Pick("Taille / Couleur");
            Assert.Contains("picker Taille", device.Screen);
            device.Tap("button Enregistrer");
            Assert.Contains("La ventilation « Taille » est obligatoire", device.Screen);

            device.Pick("Grand (L)");
            device.Pick("Bleu (BLEU)");
            device.Tap("button Enregistrer");
            // The new article gets the reference ART0001, and its title joins the label with the
            // picked codes L and BLEU.
            Assert.Contains("=== ART0001 ===", device.Screen);
            Assert.Contains("Gants de manutention • L • BLEU", device.Screen);
            Assert.Contains("ART0001 • GM-42", device.Screen);

            // the group's details can't be read: the page says so
            device.Tap("menu Créer un article");
            // With the server's groups emptied, picking one can't load its details. The page then
            // shows the error as an element line, whatever its number.
            device.Store.Groupes.Clear();
            device.Pick("Pointure");
            Assert.Matches(@"\[\d+\] Introuvable : Groupe de ventilation introuvable", device.Screen);
        }

        [Fact]
        public void Create_for_an_unknown_barcode()
        {
            using var device = Device.OnArticlePage();
            device.Do("scan 3760123450997");
            device.Do("answer Créer un article");
            // The create page puts the scanned code in its title and in the barcode entry, so
            // saving at once is enough.
            Assert.Contains("=== Créer un article pour le code barres 3760123450997 ===", device.Screen);
            Assert.Contains("entry \"3760123450997\" (Code barres)", device.Screen);
            device.Tap("button Enregistrer");
            Assert.Contains("=== ART0001 ===", device.Screen);
            // Scanning another known code and then the new one again must open ART0001, which
            // shows the code was kept with the article.
            device.Do("scan 3760123450997");
            device.Do("scan 3760123450010");
            device.Do("scan 3760123450997");
            Assert.Contains("=== ART0001 ===", device.Screen);
        }

        [Fact]
        public void Associate_a_barcode_with_an_article_or_a_lot()
        {
            using var device = Device.OnArticlePage();
            device.Do("scan 3760123450997");
            device.Do("answer Associer à un article existant");
            Assert.Contains("=== Associer le code barres 3760123450997 ===", device.Screen);
            // Associer stays disabled until an article has been found.
            Assert.Contains("button Associer (disabled)", device.Screen);
            device.Enter("(Rechercher un article)", "VIS-M8");
            Assert.Contains("Vis métal M8x30", device.Screen);
            device.Tap("button Associer");
            Assert.Contains("=== VIS-M8 ===", device.Screen);

            // After an unrelated scan, the associated code still opens VIS-M8.
            device.Do("scan 3760123450010");
            device.Do("scan 3760123450997");
            Assert.Contains("=== VIS-M8 ===", device.Screen);

            device.Do("scan 3760123450980");
            device.Do("answer Associer à un article existant");
            device.Enter("(Rechercher un article)", "TSHIRT");
            // For an article with ventilations, both pickers must be set before associating. The
            // store is then checked for the code on the lot whose first two codes are S and ROUGE.
            device.Pick("S");
            device.Pick("ROUGE");
            Assert.Contains("T-shirt de travail • S • ROUGE", device.Screen);
            device.Tap("button Associer");
            Assert.Contains("=== TSHIRT ===", device.Screen);
            Assert.Contains("3760123450980", device.Store.Lots.Single(l => l.Key.CodeVentil1 == "S" && l.Key.CodeVentil2 == "ROUGE").CodeBars);

            // a ventilation not entered yet: nothing to associate
            foreach (var nature in device.Store.Natures) nature.Elements.Clear();
            device.Do("scan 3760123450973");
            device.Do("answer Associer à un article existant");
            device.Enter("(Rechercher un article)", "TSHIRT");
            Assert.Contains("La ventilation n'est pas renseignée.", device.Screen);
            Assert.Contains("button Associer (disabled)", device.Screen);
        }

        [Fact]
        public void Browse_article_variants_filters_and_goes_back_with_the_pick()
        {
            using var device = Device.OnArticlePage();
            // Two variants of one article that share its id and differ only in their ventilation
            // codes.
            var articles = new List<ArtVentilListItem>
            {
                new ArtVentilListItem { Id = GalreVikStore.IdOf("article", "TSHIRT"), RefArticle = "TSHIRT", CodeVentil1 = "M", CodeVentil2 = "BLEU", CodeVentil3 = "", Libelle = "T-shirt de travail" },
                new ArtVentilListItem { Id = GalreVikStore.IdOf("article", "TSHIRT"), RefArticle = "TSHIRT", CodeVentil1 = "S", CodeVentil2 = "ROUGE", CodeVentil3 = "", Libelle = "T-shirt de travail" },
            };
            // Navigate calls the navigation service on the UI thread and waits for idle before
            // reading the screen.
            device.Navigate("BrowseArtVentilsPage", new NavigationParameters { { "Articles", articles } });
            Assert.Contains("M • BLEU", device.Screen);
            // The filter "rou" keeps only the ROUGE variant.
            device.Enter("(Filtrer)", "rou");
            Assert.DoesNotContain("M • BLEU", device.Screen);
            // Picking a variant returns to the article page with it: the change menu shows and the
            // filter entry is gone.
            device.Item("S • ROUGE");
            Assert.Contains("menu Changer la ventilation", device.Screen);
            Assert.DoesNotContain("(Filtrer)", device.Screen);
        }
    }
}
