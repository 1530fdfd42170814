/*
 * Sends stock changes for one article entry (variant codes, serial, lot, stock and bin) to the web
 * API's "most" routes. Both methods build an anonymous body, create a WebApiClient on the base
 * class's EndPointUrl and post to a path under DossierName. ChangeArtLotQuAndIsDefault may follow
 * its post with a JSON Patch on the article. Instance resolves IProxy from the Prism container and
 * casts it, which works because App registers IProxy as Proxy.
 */
using System.Threading.Tasks;
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Web;
using Prism.Ioc;

namespace GarmeLio
{
    public class Proxy : ProxyBase
    {
        /// <summary>
        /// Hides the base Instance; the cast throws InvalidCastException if IProxy is ever
        /// registered as another type.
        /// </summary>
        public static new Proxy Instance =>
            (Proxy) ContainerLocator.Container.Resolve<IProxy>();

        /// <summary>
        /// Passes the fixed string "most" to the base constructor.
        /// </summary>
        public Proxy(AppSettings appSettings, IMyAppContext appContext, IMapper mapper)
            : base(appSettings, appContext, mapper, "most") {
        }

        /// <summary>
        /// Posts a "Single" body that sets the quantity at this stock and bin to newQuCas, then
        /// patches the article's default location only when the default flag changed. For example,
        /// wasDefault false and isDefault true sets the default to this stock and bin, true and
        /// false clears both to empty strings, and equal flags send no patch.
        /// </summary>
        public async Task ChangeArtLotQuAndIsDefault(IArtIdRefVentilLotStock artLotStock, bool wasDefault, bool isDefault,
            decimal newQuCas) {
            var body = new {
                put = "Single",
                CodeVentil1 = artLotStock.CodeVentil1,
                CodeVentil2 = artLotStock.CodeVentil2,
                CodeVentil3 = artLotStock.CodeVentil3,
                NumSerie = artLotStock.NumSerie,
                NumLot = artLotStock.NumLot,
                CodeStock = artLotStock.CodeStock,
                CodeCasier = artLotStock.CodeCasier,
                QuCas = newQuCas
            };

            var api = new WebApiClient(EndPointUrl);
            // Awaited first, so the patch is sent only after this post completes and is skipped if
            // it throws.
            await api.PostAsync<ArticleInfo>($"{DossierName}/most/articles/{artLotStock.IdArticle}/msts", body);

            if (isDefault != wasDefault) {
                // A JSON Patch document holding one replace operation on /StockCasierDef.
                var patchBodies = new[] {
                    new {
                        op = "replace",
                        path = "/StockCasierDef",
                        value = new {
                            CodeStockDef = isDefault ? artLotStock.CodeStock : string.Empty,
                            CodeCasierDef = isDefault ? artLotStock.CodeCasier : string.Empty
                        }
                    }
                };
                // Unlike the post, this path has no /most segment and targets the article resource
                // itself.
                await api.PatchAsync<string>($"{DossierName}/articles/{artLotStock.IdArticle}", patchBodies);
            }
        }

        /// <summary>
        /// Posts a "Pair" body that moves qu from the entry's current stock and bin to casierTo's
        /// stock and bin, using the same route as the single-entry update.
        /// </summary>
        public async Task MoveArtLot(IArtIdRefVentilLotStock artLot, IStockCasier casierTo, decimal qu) {
            var body = new {
                put = "Pair",
                CodeVentil1 = artLot.CodeVentil1,
                CodeVentil2 = artLot.CodeVentil2,
                CodeVentil3 = artLot.CodeVentil3,
                NumSerie = artLot.NumSerie,
                NumLot = artLot.NumLot,
                CodeStock = artLot.CodeStock,
                CodeCasier = artLot.CodeCasier,
                QuCas = qu,
                CodeStockTo = casierTo.CodeStock,
                CodeCasierTo = casierTo.CodeCasier,
            };
            var api = new WebApiClient(EndPointUrl);
            await api.PostAsync<ArticleInfo>($"{DossierName}/most/articles/{artLot.IdArticle}/msts", body);
        }
    }
}
