/*
 * Sends requests to the server's web API and builds image URLs for sign-in, version and dossier
 * checks, articles, casiers, ventilations, stock, serial and lot quantities, barcodes and print
 * jobs. Each call creates a new WebApiClient on the configured endpoint and prefixes its path with
 * the dossier name, both read from AppSettings at call time, so a settings change applies to the
 * next call. Free-text values such as references and barcodes are URL-encoded before going into a
 * path, and optional filters go through QueryBuilder. Many lookups return null without a request
 * when a required id or key is missing. GetArticlesAsync reads the current dossier from
 * AppContext, so it needs a signed-in context.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Dtos;
using SOLRELIO.GalreVik.Mobile.Common.Extensions;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Web;
using SOLRELIO.Sys;
using Prism.Ioc;
using System;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public abstract class ProxyBase : IProxy
    {
        public const string IgnoreParamValue = "-i";

        protected readonly AppSettings AppSettings;
        protected readonly IMyAppContext AppContext;
        protected readonly IMapper Mapper;
        /// <summary>
        /// Set by the subclass through the constructor and inserted into the minimum-version path,
        /// so each app key checks its own version endpoint.
        /// </summary>
        protected readonly string AppKey;

        /// <summary>
        /// Read on every access, not cached, so an endpoint or dossier edited in settings takes
        /// effect without rebuilding the proxy.
        /// </summary>
        protected string EndPointUrl => AppSettings.ApiEndPointUrl;
        protected string DossierName => AppSettings.ApiDossierName;
        /// <summary>
        /// Resolves whatever is registered for IProxy in the Prism container and casts it, so it
        /// needs an initialized container and throws InvalidCastException if the registered proxy
        /// does not derive from this class.
        /// </summary>
        public static ProxyBase Instance => (ProxyBase)ContainerLocator.Container.Resolve<IProxy>();

        public ProxyBase(AppSettings appSettings, IMyAppContext appContext, IMapper mapper, string appKey)
        {
            AppSettings = appSettings;
            AppContext = appContext;
            Mapper = mapper;
            AppKey = appKey;
        }

        public async Task<SessionInfo> SignInAsync(string userName, string password)
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            // SignInService calls this and treats a null session as a failed sign-in.
            return await webApiClient.SignInAsync($"{DossierName}/authenticate", userName, password);
        }

        public async Task<string> CheckAppVersionAsync()
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            // SignInService calls this only to probe the server, ignoring the returned string and
            // turning any exception into an access status.
            return await webApiClient.GetAsync<string>($"{DossierName}/{AppKey}/appversionmin", false);
        }

        public async Task<DossierInfo> GetAppDossierAsync()
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<DossierInfo>($"{DossierName}/galrevik/dossier", false);
        }

        /// <summary>
        /// Returns defaultUrl for a null or empty reference or when hasImage is false. Otherwise
        /// the relative path is resolved against EndPointUrl by Uri rules, so a base ending in
        /// "api/" keeps that segment while one ending in "api" loses it.
        /// </summary>
        public string ImageUrl(string refArticle, bool hasImage, string defaultUrl)
        {
            if (string.IsNullOrEmpty(refArticle) || (!hasImage))
                return defaultUrl;
            var encodedRefArticle = QueryBuilder.UrlEncode(refArticle);
            return new Uri(new Uri(EndPointUrl), $"{DossierName}/articles/ref={encodedRefArticle}/image/max-width=512/max-height=512").AbsoluteUri;
        }

        /// <summary>
        /// Uses the article Id instead of the reference, so nothing needs encoding because a Guid
        /// prints as hex digits and dashes.
        /// </summary>
        public string ImageUrl(ArticleInfo article, string defaultUrl)
        {
            if (article == null || !article.HasImage)
                return defaultUrl;
            return new Uri(new Uri(EndPointUrl), $"{DossierName}/articles/{article.Id}/image/max-width=512/max-height=512").AbsoluteUri;
        }

        /// <summary>
        /// A non-null Guid? prints in the default dashed form, giving the same path as the
        /// ArticleInfo overload for the same article.
        /// </summary>
        public string ArticleImageUrl(Guid? id, bool hasImage, string defaultUrl)
        {
            if (id == null || !hasImage)
                return defaultUrl;
            return new Uri(new Uri(EndPointUrl), $"{DossierName}/articles/{id}/image/max-width=512/max-height=512").AbsoluteUri;
        }

        public async Task<System.Collections.Generic.IList<CasierListItemDto>> GetCasiersListAsync()
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<CasierListItemDto>>($"{DossierName}/casiers", false);
        }

        /// <summary>
        /// A null, empty or whitespace barcode yields a completed task with null and no request.
        /// The method is not async, so it returns the client's task directly.
        /// </summary>
        public Task<CasierDto> GetCasierByCbAsync(string codeBar)
        {
            if (string.IsNullOrWhiteSpace(codeBar))
                return Task.FromResult<CasierDto>(null);
            var encoded = QueryBuilder.UrlEncode(codeBar);
            var webApiClient = new WebApiClient(EndPointUrl);
            return webApiClient.GetAsync<CasierDto>($"{DossierName}/casiers/codebar={encoded}");
        }

        public async Task<System.Collections.Generic.IList<ArticleListItem>> GetArticlesAsync(string search, int skip, int take, bool isBarCode, bool withDisabled, bool onlyStockAware)
        {
            // Needs AppContext.Dossier, which SignInService sets after sign-in. The format is
            // built from the dossier's quantity decimals before the request is sent.
            var quFormat = FormatHelper.NumFormat(AppContext.Dossier.DecimalesQu);
            var webApiClient = new WebApiClient(EndPointUrl);
            var query = new QueryBuilder();
            query.Add("search", search);
            query.Add("skip", skip);
            query.Add("take", take);
            query.Add("isbarcode", isBarCode);
            query.Add("withDisabled", withDisabled);
            query.Add("onlyStockAware", onlyStockAware);
            // The builder's text is appended straight after "articles", carrying search, paging
            // and the three flags.
            var items = await webApiClient.GetAsync<System.Collections.Generic.IList<ArticleListItemDto>>($"{DossierName}/articles{query}", false);
            // Passes the quantity format under the "QuFormat" key of the mapping options, so
            // mapping code for ArticleListItem can read it from the context items.
            return Mapper.Map<System.Collections.Generic.IList<ArticleListItem>>(items, opts => opts.Items["QuFormat"] = quFormat);
        }

        public async Task<ArticleInfo> GetArticleByIdAsync(Guid? id)
        {
            // Both null and Guid.Empty return null without a request.
            if (id == null || id == Guid.Empty)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<ArticleInfo>($"{DossierName}/articles/{id}/info");
        }

        public async Task<ArticleInfo> GetArticleByRefAsync(string refArticle)
        {
            if (string.IsNullOrEmpty(refArticle))
                return null;
            var encodedRefArticle = QueryBuilder.UrlEncode(refArticle);
            var webApiClient = new WebApiClient(EndPointUrl);
            // The encoded reference goes into a "ref=" path segment, followed by "/info".
            return await webApiClient.GetAsync<ArticleInfo>($"{DossierName}/articles/ref=" + encodedRefArticle + "/info");
        }

        public Task<bool> ConfirmCbByRefAsync(string codeBar, string refArticle)
        {
            var encodedRefArticle = QueryBuilder.UrlEncode(refArticle);
            var encodedCodeBar = QueryBuilder.UrlEncode(codeBar);
            var webApiClient = new WebApiClient(EndPointUrl);
            // Asks whether the barcode belongs to the article with this reference. Both values are
            // encoded, and neither is checked for null or empty first.
            return webApiClient.GetAsync<bool>($"{DossierName}/articles/ref=" + encodedRefArticle + "/hascodebar/" + encodedCodeBar, false);
        }

        public async Task<GroupeVentil> GetGroupeVentilByIdArticleAsync(Guid? idArticle)
        {
            // Only null is rejected here, so Guid.Empty is still sent to the server.
            if (idArticle == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<GroupeVentil>($"{DossierName}/articles/{idArticle}/groupeventil");
        }

        public async Task<System.Collections.Generic.IList<ElementVentil>> GetArticleVentils1Async(Guid? idArticle)
        {
            if (idArticle == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<ElementVentil>>($"{DossierName}/articles/{idArticle}/ventils1", false);
        }

        public async Task<System.Collections.Generic.IList<ElementVentil>> GetArticleVentils2Async(Guid? idArticle, Guid? idElementVentil1)
        {
            // Second-level elements are nested under a chosen first-level element, so both ids are
            // needed. If either is null, the method returns null.
            if (idArticle == null || idElementVentil1 == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<ElementVentil>>($"{DossierName}/articles/{idArticle}/ventils1/{idElementVentil1}/ventils2", false);
        }

        public async Task<System.Collections.Generic.IList<ElementVentil>> GetArticleVentils3Async(Guid? idArticle)
        {
            if (idArticle == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<ElementVentil>>($"{DossierName}/articles/{idArticle}/ventils3", false);
        }

        public async Task<System.Collections.Generic.IList<GroupeVentilListItem>> GetGroupesVentilsAsync()
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<GroupeVentilListItem>>($"{DossierName}/ventilations/groupes", false);
        }

        public async Task<GroupeVentil> GetGroupeVentilAsync(Guid? id, bool deep = false)
        {
            if (id == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            // The bool is formatted into the query, so deep=false gives "False" and deep=true
            // gives "True".
            return await webApiClient.GetAsync<GroupeVentil>($"{DossierName}/ventilations/groupes/{id}?deep={deep}", false);
        }

        public async Task<System.Collections.Generic.IList<ElementVentil>> GetElementsOfNatureAsync(Guid? idNatureVentil)
        {
            if (idNatureVentil == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<ElementVentil>>($"{DossierName}/ventilations/natures/{idNatureVentil}/elements", false);
        }

        public async Task<System.Collections.Generic.IList<StockCasierQu>> GetStockCasierQuListAsync(Guid? idArticle, IVentilation ventil = null, ISerialLot serialLot = null, bool withNegatives = false)
        {
            if (idArticle == null || idArticle == Guid.Empty)
                return null;
            // A given ventilation is normalized and the returned value used. A null one becomes
            // Ventilation.Ignore, so every query key is always added.
            ventil = ventil?.Normalize () ?? Ventilation.Ignore;
            // The same rule applies to serial and lot: normalized when given, SerialLot.Ignore
            // when null.
            serialLot = serialLot?.Normalize() ?? SerialLot.Ignore;
            var webApiClient = new WebApiClient(EndPointUrl);
            var query = new QueryBuilder();
            query.Add("codeVentil1", ventil.CodeVentil1);
            query.Add("codeVentil2", ventil.CodeVentil2);
            query.Add("codeVentil3", ventil.CodeVentil3);
            query.Add("numSerie", serialLot.NumSerie);
            query.Add("numLot", serialLot.NumLot);
            query.Add("withNegatives", withNegatives);
            // Quantities are listed per stock and casier for the article, filtered by ventilation
            // codes, serial and lot, and negatives are included only on request.
            return await webApiClient.GetAsync<System.Collections.Generic.IList<StockCasierQu>>($"{DossierName}/articles/{idArticle}/stocks-casiers-qu{query}", false);
        }

        public async Task<System.Collections.Generic.IList<SerialLotQu>> GetSerialLotQuListAsync(Guid? idArticle, IVentilation ventil, IStockCasier stockCasier, bool withNegatives = false)
        {
            if (idArticle == null || idArticle == Guid.Empty)
                return null;
            // Same substitution as in GetStockCasierQuListAsync, but stock and casier become
            // filters here in place of serial and lot.
            ventil = ventil?.Normalize () ?? Ventilation.Ignore;
            stockCasier = stockCasier?.Normalize() ?? StockCasier.Ignore;
            var webApiClient = new WebApiClient(EndPointUrl);
            var query = new QueryBuilder();
            query.Add("codeventil1", ventil.CodeVentil1);
            query.Add("codeventil2", ventil.CodeVentil2);
            query.Add("codeventil3", ventil.CodeVentil3);
            query.Add("codeStock", stockCasier.CodeStock);
            query.Add("codeCasier", stockCasier.CodeCasier);
            query.Add("withNegatives", withNegatives);
            return await webApiClient.GetAsync<System.Collections.Generic.IList<SerialLotQu>>($"{DossierName}/articles/{idArticle}/serials-lots-qu{query}", false);
        }

        public async Task<ArtIdRefVentilLot> GetArtLotAsync(string codeBar)
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            // The parameter is overwritten with its encoded form. There is no null or empty guard,
            // so every call reaches the server.
            codeBar = QueryBuilder.UrlEncode(codeBar);
            return await webApiClient.GetAsync<ArtIdRefVentilLot>($"{DossierName}/articles/lots/codebar=" + codeBar);
        }

        public async Task<ArtLotStock> GetArticleInfoStockAsync(Guid? idArticle, string codeVentil1, string codeVentil2, string codeVentil3, string numSerie, string numLot, string codeStock, string codeCasier)
        {
            if (idArticle == null)
                return null;
            var webApiClient = new WebApiClient(EndPointUrl);
            var query = new QueryBuilder();
            // Ventilation, stock and casier codes go through ToUpperOrEmpty, while serial and lot
            // numbers go through GetValueOrEmpty.
            query.Add("codeventil1", codeVentil1.ToUpperOrEmpty());
            query.Add("codeventil2", codeVentil2.ToUpperOrEmpty());
            query.Add("codeventil3", codeVentil3.ToUpperOrEmpty());
            query.Add("numserie", numSerie.GetValueOrEmpty());
            query.Add("numlot", numLot.GetValueOrEmpty());
            query.Add("codestock", codeStock.ToUpperOrEmpty());
            query.Add("codecasier", codeCasier.ToUpperOrEmpty());
            return await webApiClient.GetAsync<ArtLotStock>($"{DossierName}/articles/{idArticle}/info-stock{query}", false);
        }

        public async Task<ArticleListItem> CreateArticleAsync(ArticleCreateShort artCreate)
        {
            var webApiClient = new WebApiClient(EndPointUrl);
            // The short creation data is posted to the articles collection, and the created
            // article comes back as a list item.
            return await webApiClient.PostAsync<ArticleListItem>($"{DossierName}/articles", artCreate);
        }

        public async Task AssociateCodeBar(IArtIdRefVentilLot artLot, string codeBar, bool isCodeBarLot)
        {
            // The return value is not used, unlike the ventilation in the stock queries, so only
            // changes Normalize makes to artLot itself reach the request.
            artLot.Normalize();
            var webApiClient = new WebApiClient(EndPointUrl);
            // A lot barcode is posted with the article's ventilation codes, serial and lot to the
            // article's lots. Otherwise only the barcode is posted to the article's cles. In both
            // cases the response is discarded.
            if (isCodeBarLot)
            {
                var data = new { artLot.CodeVentil1, artLot.CodeVentil2, artLot.CodeVentil3, artLot.NumSerie, artLot.NumLot, CodeBar = codeBar };
                await webApiClient.PostAsync<ArtIdRefVentilLot>($"{DossierName}/articles/{artLot.IdArticle}/lots", data);
            }
            else
            {
                var data = new { CodeBar = codeBar };
                await webApiClient.PostAsync<ArtCleInfoDto>($"{DossierName}/articles/{artLot.IdArticle}/cles", data);
            }
        }

        public async Task PrintLabel(Guid id, string resourcetype)
        {
            // The id is sent as the string "keys" alongside the resource type, and the posted
            // job's response is ignored.
            var data = new { resourcetype, keys = id.ToString() };
            var webApiClient = new WebApiClient(EndPointUrl);
            await webApiClient.PostAsync<string>($"{DossierName}/printjobs", data);
        }
    }
}
