// Stand-in for the GalreVik web API (the maker's server): the HTTP routes the GarmeLio app calls,
// as an ASP.NET Core minimal API over the in-memory GalreVikStore.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using static GalreVikApi.GalreVikStore;

namespace GalreVikApi;

public sealed record AuthBody(string? UserName, string? Password);
public sealed record MstsBody(string? Put, string? CodeVentil1, string? CodeVentil2, string? CodeVentil3, string? NumSerie, string? NumLot,
    string? CodeStock, string? CodeCasier, decimal QuCas, string? CodeStockTo, string? CodeCasierTo);
public sealed record PatchOp(string? Op, string? Path, JsonElement Value);
public sealed record StockCasierDefBody(string? CodeStockDef, string? CodeCasierDef);
public sealed record LotBody(string? CodeVentil1, string? CodeVentil2, string? CodeVentil3, string? NumSerie, string? NumLot, string? CodeBar);
public sealed record CleBody(string? CodeBar);
public sealed record PrintJobBody(string? ResourceType, string? Keys);
public sealed record StockCasierQu(string CodeStock, string CodeCasier, bool IsDefault, decimal QuStock, decimal QuPrep, decimal QuPret, decimal QuCas);
public sealed record SerialLotQu(string NumSerie, string NumLot, bool GererDLC, decimal QuStock, decimal QuPrep, decimal QuPret, decimal QuCas);

public static class GalreVikServer
{
    /// <summary>Endpoint metadata: the route needs no bearer token.</summary>
    sealed class PublicRoute;
    static readonly PublicRoute Public = new();
    static readonly JsonSerializerOptions ReadOptions = new(JsonSerializerDefaults.Web);

    /// <summary>Builds the app with every route. Configuration: --urls, --AppVersionMin (default from the seed), --SeedFile.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args, ContentRootPath = AppContext.BaseDirectory, ApplicationName = typeof(GalreVikServer).Assembly.GetName().Name,
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var seedFile = builder.Configuration["SeedFile"] is { Length: > 0 } f ? f : Path.Combine(AppContext.BaseDirectory, "seed.json");
        builder.Services.AddSingleton(Load(seedFile));
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null; // PascalCase, like the real server
            o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping; // readable accents and quotes
        });
        builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
        var app = builder.Build();
        app.Use(Guard);
        MapRoutes(app.MapGroup("/{dossier}"));
        return app;
    }

    /// <summary>One request at a time; checks the dossier and the bearer token; turns errors into { Code, Message }.</summary>
    static async Task Guard(HttpContext ctx, RequestDelegate next)
    {
        var store = ctx.RequestServices.GetRequiredService<GalreVikStore>();
        await store.Gate.WaitAsync(ctx.RequestAborted);
        try
        {
            if (ctx.GetEndpoint() is { } endpoint && ctx.GetRouteValue("dossier") is string dossier)
            {
                if (!Eq(dossier, store.DossierName)) throw new ApiError(404, 1001, $"Dossier inconnu : {dossier}");
                if (endpoint.Metadata.GetMetadata<PublicRoute>() == null)
                {
                    var auth = ctx.Request.Headers.Authorization.ToString();
                    var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
                    if (!store.Sessions.TryGetValue(token, out var session))
                    {
                        ctx.Response.Headers.WWWAuthenticate = "Bearer";
                        throw new ApiError(401, 1002, "Non autorisé : session absente ou expirée.");
                    }
                    ctx.Items[typeof(Session)] = session;
                }
            }
            await next(ctx);
        }
        catch (ApiError e) { await WriteError(ctx, e.Status, e.Code, e.Message); }
        catch (BadHttpRequestException e) { await WriteError(ctx, 400, 1000, $"Requête invalide : {e.Message}"); }
        finally { store.Gate.Release(); }
    }

    static async Task WriteError(HttpContext ctx, int status, int code, string message)
    {
        if (ctx.Response.HasStarted) return;
        ctx.Response.StatusCode = status;
        await ctx.Response.WriteAsJsonAsync(new { Code = code, Message = message });
    }

    static void MapRoutes(RouteGroupBuilder d)
    {
        // ---- Session, version, dossier ----
        d.MapPost("/authenticate", (GalreVikStore s, AuthBody b, HttpRequest r) =>
        {
            var ses = s.Authenticate(b.UserName, b.Password, r.Headers["MachineName"].ToString());
            return new { ses.SessionId, ses.MachineName, ses.User.UserId, ses.User.UserName, ses.User.UserLang, ses.User.IsAdmin, ses.Token };
        }).WithMetadata(Public);

        d.MapGet("/{appKey}/appversionmin", (GalreVikStore s, IConfiguration cfg, HttpRequest r) =>
        {
            var min = cfg["AppVersionMin"] is { Length: > 0 } v ? v : s.AppVersionMin;
            if (CompareVersions(r.Headers["AppVersion"].ToString(), min) is not >= 0)
                throw new ApiError(400, 9000, $"Version de l'application trop ancienne (minimum {min})");
            return Results.Json(min);
        }).WithMetadata(Public);

        d.MapGet("/galrevik/dossier", (GalreVikStore s) => s.Dossier);

        // ---- Casiers ----
        d.MapGet("/casiers", (GalreVikStore s) => s.Casiers.OrderBy(c => c.CodeStock).ThenBy(c => c.CodeCasier)
            .Select(c => new { c.Id, c.IdStock, c.CodeStock, c.CodeCasier, c.Libelle, c.Disabled }).ToList());
        d.MapGet("/casiers/codebar={cb}", (GalreVikStore s, string cb) => JsonOrNull(s.Casiers.FirstOrDefault(c => Eq(c.CodeBar, T(Decode(cb))))));

        // ---- Articles ----
        d.MapGet("/articles", (GalreVikStore s, string? search, int? skip, int? take, bool? isbarcode, bool? withDisabled, bool? onlyStockAware) =>
            s.Search(search ?? "", isbarcode ?? false, withDisabled ?? false, onlyStockAware ?? false)
                .Skip(Math.Max(0, skip ?? 0)).Take(take is > 0 ? take.Value : int.MaxValue).Select(a => ListItem(s, a)).ToList());
        d.MapPost("/articles", (GalreVikStore s, ArticleCreateBody b) => ListItem(s, s.CreateArticle(b)));
        d.MapGet("/articles/{id:guid}/info", (GalreVikStore s, Guid id) => Info(s, s.Article(id)));
        d.MapGet("/articles/ref={refArticle}/info", (GalreVikStore s, string refArticle) => Info(s, s.ArticleByRef(Decode(refArticle))));
        d.MapGet("/articles/ref={refArticle}/hascodebar/{cb}", (GalreVikStore s, string refArticle, string cb) =>
            s.HasCodeBar(s.ArticleByRef(Decode(refArticle)), Decode(cb)));
        d.MapPatch("/articles/{id:guid}", (GalreVikStore s, Guid id, List<PatchOp> ops) =>
        {
            var a = s.Article(id);
            if (ops.Count == 0) throw ApiError.BadRequest("Aucune opération à appliquer.");
            var defs = ops.Select(op => Eq(op.Op, "replace") && Eq(T(op.Path), "/StockCasierDef") && op.Value.ValueKind == JsonValueKind.Object
                ? op.Value.Deserialize<StockCasierDefBody>(ReadOptions)!
                : throw ApiError.BadRequest($"Opération non prise en charge : {op.Op} {op.Path}")).ToList();
            foreach (var def in defs) s.SetDefault(a, Up(def.CodeStockDef), Up(def.CodeCasierDef));
            return Results.Json(a.RefArticle);
        });

        // ---- Ventilations ----
        d.MapGet("/articles/{id:guid}/groupeventil", (GalreVikStore s, Guid id) =>
            JsonOrNull(s.Article(id).Groupe is { } g ? GroupeDto(g, false) : null));
        d.MapGet("/articles/{id:guid}/ventils1", (GalreVikStore s, Guid id) => Elements(s.Article(id), 0));
        d.MapGet("/articles/{id:guid}/ventils1/{idElem1:guid}/ventils2", (GalreVikStore s, Guid id, Guid idElem1) => Elements(s.Article(id), 1));
        d.MapGet("/articles/{id:guid}/ventils3", (GalreVikStore s, Guid id) => Elements(s.Article(id), 2));
        d.MapGet("/ventilations/groupes", (GalreVikStore s) => s.Groupes.OrderBy(g => g.Libelle).Select(g => new
        {
            g.Id, g.Libelle, LibNature1 = Nature(g, 0)?.Libelle, LibNature2 = Nature(g, 1)?.Libelle, LibNature3 = Nature(g, 2)?.Libelle,
        }).ToList());
        d.MapGet("/ventilations/groupes/{id:guid}", (GalreVikStore s, Guid id, bool? deep) => GroupeDto(s.Groupe(id), deep ?? false));
        d.MapGet("/ventilations/natures/{id:guid}/elements", (GalreVikStore s, Guid id) => s.Nature(id).Elements);

        // ---- Stock ----
        d.MapGet("/articles/{id:guid}/stocks-casiers-qu", (GalreVikStore s, Guid id, HttpRequest r, bool? withNegatives) =>
        {
            var a = s.Article(id);
            var list = s.Lines(a, Q(r, "codeVentil1"), Q(r, "codeVentil2"), Q(r, "codeVentil3"), Q(r, "numSerie"), Q(r, "numLot"), Ignore, Ignore)
                .GroupBy(l => (l.CodeStock, l.CodeCasier))
                .Select(g => new StockCasierQu(g.Key.CodeStock, g.Key.CodeCasier, false,
                    g.Sum(l => l.QuStock), g.Sum(l => l.QuPrep), g.Sum(l => l.QuPret), g.Sum(l => l.QuCas)))
                .ToList();
            if (a.CodeStockDef != "" && !list.Any(x => Eq(x.CodeStock, a.CodeStockDef) && Eq(x.CodeCasier, a.CodeCasierDef)))
                list.Add(new StockCasierQu(a.CodeStockDef, a.CodeCasierDef, false, 0, 0, 0, 0));
            return list.Where(x => x.QuCas >= 0 || withNegatives == true)
                .Select(x => x with { IsDefault = Eq(x.CodeStock, a.CodeStockDef) && Eq(x.CodeCasier, a.CodeCasierDef) })
                .OrderBy(x => x.CodeStock, StringComparer.OrdinalIgnoreCase).ThenBy(x => x.CodeCasier, StringComparer.OrdinalIgnoreCase).ToList();
        });
        d.MapGet("/articles/{id:guid}/serials-lots-qu", (GalreVikStore s, Guid id, HttpRequest r, bool? withNegatives) =>
        {
            var a = s.Article(id);
            return s.Lines(a, Q(r, "codeventil1"), Q(r, "codeventil2"), Q(r, "codeventil3"), Ignore, Ignore, Q(r, "codeStock"), Q(r, "codeCasier"))
                .Where(l => l.Key.NumSerie != "" || l.Key.NumLot != "")
                .GroupBy(l => (l.Key.NumSerie, l.Key.NumLot))
                .Select(g => new SerialLotQu(g.Key.NumSerie, g.Key.NumLot, a.GererDLC,
                    g.Sum(l => l.QuStock), g.Sum(l => l.QuPrep), g.Sum(l => l.QuPret), g.Sum(l => l.QuCas)))
                .Where(x => (x.QuStock != 0 || x.QuCas != 0) && (x.QuCas >= 0 || withNegatives == true))
                .OrderBy(x => x.NumSerie, StringComparer.OrdinalIgnoreCase).ThenBy(x => x.NumLot, StringComparer.OrdinalIgnoreCase).ToList();
        });
        d.MapGet("/articles/{id:guid}/info-stock", (GalreVikStore s, Guid id, HttpRequest r) =>
        {
            var a = s.Article(id);
            string v1 = Q(r, "codeventil1"), v2 = Q(r, "codeventil2"), v3 = Q(r, "codeventil3"), ns = Q(r, "numserie"), nl = Q(r, "numlot"),
                cs = Q(r, "codestock"), cc = Q(r, "codecasier");
            var lines = s.Lines(a, v1, v2, v3, ns, nl, cs, cc).ToList();
            return new
            {
                IdArticle = a.Id, a.RefArticle, CodeVentil1 = v1, CodeVentil2 = v2, CodeVentil3 = v3, NumSerie = ns, NumLot = nl,
                CodeStock = cs, CodeCasier = cc, QuStock = lines.Sum(l => l.QuStock), QuPrep = lines.Sum(l => l.QuPrep),
                QuPret = lines.Sum(l => l.QuPret), QuCas = lines.Sum(l => l.QuCas),
            };
        });
        d.MapPost("/most/articles/{id:guid}/msts", (GalreVikStore s, Guid id, MstsBody b) =>
        {
            var a = s.Article(id);
            var k = LotKey.Of(b.CodeVentil1, b.CodeVentil2, b.CodeVentil3, b.NumSerie, b.NumLot);
            switch (T(b.Put).ToLowerInvariant())
            {
                case "single": s.SetQuantity(a, k, Up(b.CodeStock), Up(b.CodeCasier), b.QuCas); break;
                case "pair": s.Move(a, k, Up(b.CodeStock), Up(b.CodeCasier), Up(b.CodeStockTo), Up(b.CodeCasierTo), b.QuCas); break;
                default: throw ApiError.BadRequest($"Type de mouvement inconnu : « {b.Put} » (Single ou Pair attendu).");
            }
            return Info(s, a);
        });

        // ---- Lots and barcodes ----
        d.MapGet("/articles/lots/codebar={cb}", (GalreVikStore s, string cb) => JsonOrNull(s.FindLot(Decode(cb)) is { } l ? LotDto(s, l) : null));
        d.MapPost("/articles/{id:guid}/lots", (GalreVikStore s, Guid id, LotBody b) =>
            LotDto(s, s.AddLotBarcode(s.Article(id), LotKey.Of(b.CodeVentil1, b.CodeVentil2, b.CodeVentil3, b.NumSerie, b.NumLot), b.CodeBar)));
        d.MapPost("/articles/{id:guid}/cles", (GalreVikStore s, Guid id, CleBody b) =>
        {
            var a = s.Article(id);
            var cle = s.AddCle(a, b.CodeBar);
            return new { cle.Id, IdArticle = a.Id, cle.Cle };
        });

        // ---- Print jobs ----
        d.MapPost("/printjobs", (GalreVikStore s, HttpContext ctx, PrintJobBody b) =>
            Results.Json(s.AddPrintJob(b.ResourceType, b.Keys, ((Session)ctx.Items[typeof(Session)]!).User.UserName).Id.ToString(CultureInfo.InvariantCulture)));
    }

    // ---- Shapes answered (field names of the client's models) ----

    static object ListItem(GalreVikStore s, Article a)
    {
        var (quStock, quCas) = s.Totals(a);
        return new
        {
            a.Id, a.RefArticle, IdGroupeVentil = a.Groupe?.Id, a.NumSerieRequis, a.NumLotRequis, a.GererDLC, a.Libelle, a.PrixVente1,
            a.Disabled, QuStock = quStock, QuCas = quCas,
        };
    }

    static object Info(GalreVikStore s, Article a)
    {
        var (quStock, quCas) = s.Totals(a);
        return new
        {
            a.Id, a.RefArticle, IdGroupeVentil = a.Groupe?.Id, a.NumSerieRequis, a.NumLotRequis, a.GererDLC, a.RefArtFou, a.RefArtFab,
            a.Libelle, HasImage = false, a.Unite, a.CodeStockDef, a.CodeCasierDef, a.PrixVente1, a.Disabled, a.QuMin, a.QuMax,
            QuStock = quStock, QuCas = quCas,
        };
    }

    static object LotDto(GalreVikStore s, ArtLot l) => new
    {
        l.IdArticle, s.Article(l.IdArticle).RefArticle, l.Key.CodeVentil1, l.Key.CodeVentil2, l.Key.CodeVentil3, l.Key.NumSerie, l.Key.NumLot,
    };

    static NatureVentil? Nature(GroupeVentil g, int i) => i < g.Natures.Count ? g.Natures[i] : null;

    static object? NatureDto(GroupeVentil g, int i, bool deep) =>
        Nature(g, i) is { } n ? new { n.Id, n.Libelle, Elements = deep ? n.Elements : null } : null;

    static object GroupeDto(GroupeVentil g, bool deep) => new
    {
        g.Id, g.Libelle, NatureVentil1 = NatureDto(g, 0, deep), NatureVentil2 = NatureDto(g, 1, deep), NatureVentil3 = NatureDto(g, 2, deep),
    };

    static List<ElementVentil> Elements(Article a, int i) => a.Groupe is { } g && Nature(g, i) is { } n ? n.Elements : [];

    // ---- Helpers ----

    /// <summary>A query value; missing means "" (must equal empty), "-i" means "ignore this criterion".</summary>
    static string Q(HttpRequest r, string name) => r.Query.TryGetValue(name, out var v) ? T(v.ToString()) : "";

    /// <summary>Kestrel decodes the path except "%2F"; route values may still hold it.</summary>
    static string Decode(string routeValue) => routeValue.Replace("%2F", "/", StringComparison.OrdinalIgnoreCase);

    /// <summary>200 with the value, or with the JSON literal null (Results.Json(null) would send an empty body).</summary>
    static IResult JsonOrNull(object? value) => value is null ? Results.Content("null", "application/json") : Results.Json(value);

    /// <summary>Compares dotted versions; null when <paramref name="given"/> is missing or not a version.</summary>
    static int? CompareVersions(string given, string min)
    {
        static int[]? Parse(string s)
        {
            var parts = s.Trim().Split('.');
            var numbers = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i])) return null;
            return numbers;
        }
        if (Parse(given) is not { } g) return null;
        var m = Parse(min) ?? [0];
        for (var i = 0; i < Math.Max(g.Length, m.Length); i++)
        {
            int x = i < g.Length ? g[i] : 0, y = i < m.Length ? m[i] : 0;
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }
}
