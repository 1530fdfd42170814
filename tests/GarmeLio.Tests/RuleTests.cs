/*
 * Tests the helpers the pages rest on directly, without the UI. They cover the EAN-13 check, the
 * DLC format, quantity parsing and formatting, casier text, the range collection, and paging for
 * infinite lists. The paging test replaces the server with a function over 25 generated articles
 * and records each request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Formatters;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Web;
using SOLRELIO.Sys.Collections.ObjectModel;
using SOLRELIO.Sys.Special;
using SOLRELIO.Sys.Validation;
using Xunit;

namespace GarmeLio.Tests
{
    /// <summary>The rules that the pages rest on, through the project's own code.</summary>
    public class RuleTests
    {
        /// <summary>
        /// For 3760123456784, the first twelve digits weighted 1 and 3 alternately from the left
        /// give 25 + 3 × 27 = 106, so the check digit is 10 − 6 = 4. The same digits ending in 1
        /// fail, and twelve digits fail on length.
        /// </summary>
        [Theory]
        [InlineData("3760123456784", true)]    // valid check digit: searched as a barcode
        [InlineData("3760123456781", false)]   // wrong check digit: searched as text
        [InlineData("376012345678", false)]    // 12 digits
        [InlineData(null, false)]
        public void Ean13_validation_decides_barcode_search(string text, bool valid)
        {
            Assert.Equal(valid, Ean13.IsValidEan13(text));
        }

        [Fact]
        public void Dlc_is_yy_MM_dd_and_not_over_a_year_old()
        {
            // DLCs are written yy/MM/dd: one 11 months old passes, one 13 months old fails. Today
            // written dd/MM/yy fails, and an empty text passes.
            Assert.True(DlcAttribute.IsDlc(DateTime.Today.AddMonths(6).ToString("yy/MM/dd")));
            Assert.True(DlcAttribute.IsDlc(DateTime.Today.AddMonths(-11).ToString("yy/MM/dd")));
            Assert.False(DlcAttribute.IsDlc(DateTime.Today.AddMonths(-13).ToString("yy/MM/dd")));
            Assert.False(DlcAttribute.IsDlc(DateTime.Today.ToString("dd/MM/yy")));
            Assert.True(DlcAttribute.IsDlc(""));
        }

        /// <summary>
        /// Parsed in the given culture, so "2,50" in fr-FR and "3.0" in en-US give 2.5 and 3. A
        /// lone minus or an empty text gives null.
        /// </summary>
        [Theory]
        [InlineData("12", "fr-FR", "12")]
        [InlineData("2,50", "fr-FR", "2.5")]      // the quantity entry's text, in the phone's culture
        [InlineData("3.0", "en-US", "3")]
        [InlineData("-", "fr-FR", null)]
        [InlineData("", "fr-FR", null)]
        public void Number_binder_gives_the_quantity_typed(string typed, string culture, string expected)
        {
            Assert.Equal(expected, new NumberBinder().ConvertBack(typed, typeof(decimal?), null, new CultureInfo(culture)));
        }

        [Fact]
        public void Quantity_formatter_gives_nothing_for_no_value()
        {
            var context = new MyAppContext();
            // The formatter reads the dossier's quantity decimals from the context, which needs a
            // user set first; a null value gives null.
            context.SetUser(new SessionInfo(), new DossierInfo { DecimalesQu = 2 });
            Assert.Null(new QuFormatter(context).Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Casier_text_names_unclassified_stock()
        {
            // A missing casier becomes "Non classé" after the stock, and a missing stock gives
            // "Non classé" alone.
            Assert.Equal("01 • A1", FormatHelper.CasierText("01", "A1"));
            Assert.Equal("01 • Non classé", FormatHelper.CasierText("01", null));
            Assert.Equal("Non classé", FormatHelper.CasierText(null, "A1"));
        }

        [Fact]
        public void Range_collection_tells_its_new_count_and_reads_the_items_once()
        {
            var collection = new RangeObservableCollection<int>();
            var counts = new List<int>();
            ((INotifyPropertyChanged)collection).PropertyChanged += (s, e) => { if (e.PropertyName == "Count") counts.Add(collection.Count); };
            var reads = 0;
            collection.AddRange(Enumerable.Range(1, 3).Select(i => ++reads));
            Assert.Equal(new[] { 1, 2, 3 }, collection);
            Assert.Equal(new[] { 3 }, counts);

            // ReplaceRange swaps every item, and the last Count change reports 2.
            collection.ReplaceRange(Enumerable.Range(7, 2));
            Assert.Equal(new[] { 7, 8 }, collection);
            Assert.Equal(2, counts.Last());
        }

        [Fact]
        public async Task Infinite_list_pages_until_a_short_page()
        {
            var calls = new List<(string, int, int)>();
            // The function serves 25 items: min(take, 25 − skip), floored at 0, gives 10, 10, then
            // 5 for skip 20.
            var behavior = new BrowseArticlesInfiniteListBehavior((search, skip, take) =>
            {
                calls.Add((search, skip, take));
                var count = Math.Max(0, Math.Min(take, 25 - skip));
                return Task.FromResult<IList<ArticleListItem>>(Enumerable.Range(skip, count).Select(i => new ArticleListItem { RefArticle = "A" + i }).ToList());
            }, 10);

            // With a page size of 10, the short page of 5 sets IsComplete. After that, GetMore
            // gives null without calling the function, as the three recorded calls show.
            Assert.Equal(10, (await behavior.GetList("vis")).Count);
            Assert.Equal(10, (await behavior.GetMore(10)).Count);
            Assert.False(behavior.IsComplete);
            Assert.Equal(5, (await behavior.GetMore(20)).Count);
            Assert.True(behavior.IsComplete);
            Assert.Null(await behavior.GetMore(25));
            // GetMore keeps the search text given to GetList and asks for pages from the skip it
            // is passed.
            Assert.Equal(new[] { ("vis", 0, 10), ("vis", 10, 10), ("vis", 20, 10) }, calls);
        }
    }
}
