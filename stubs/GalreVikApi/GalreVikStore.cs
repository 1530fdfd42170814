// Stand-in for the GalreVik web API (the maker's server): in-memory data, loaded from seed.json,
// and the business rules the routes apply to it (stock by casier, lots, barcodes, articles, print jobs).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GalreVikApi;

/// <summary>An error answered as <c>{ "Code": int, "Message": string }</c> with the given HTTP status.</summary>
public sealed class ApiError(int status, int code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public int Code { get; } = code;
    public static ApiError BadRequest(string message, int code = 1010) => new(400, code, message);
    public static ApiError NotFound(string message) => new(404, 1004, message);
}

public sealed class DossierInfo
{
    public string NomAbrege { get; set; } = "";
    public string Denomination { get; set; } = "";
    public int NbrPos { get; set; }
    public short DecimalesDoc { get; set; }
    public short DecimalesQu { get; set; }
    public short DecimalesPU { get; set; }
    public bool UseCodeStock { get; set; }
    public bool UseCodeCasier { get; set; }
    public bool DocCliUseNombreColis { get; set; }
    public bool DocFouUseNombreColis { get; set; }
    public bool UseDpaDocInStock { get; set; }
    public bool UseDpaDocPA { get; set; }
    public int InventWarningQuGapMin { get; set; }
}

public sealed class User
{
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string UserId { get; set; } = "";
    public string UserLang { get; set; } = "fr";
    public bool IsAdmin { get; set; }
}

public sealed record Session(string SessionId, string Token, User User, string MachineName, DateTime Started);
public sealed record Stock(Guid Id, string Code, string Libelle);

public sealed class Casier
{
    public Guid Id { get; init; }
    public Guid IdStock { get; init; }
    public string CodeStock { get; init; } = "";
    public string CodeCasier { get; init; } = "";
    public string Libelle { get; set; } = "";
    public string CodeBar { get; set; } = "";
    public bool Disabled { get; set; }
    public DateTime DateCreation { get; init; }
    public DateTime DateMaj { get; set; }
}

public sealed record ElementVentil(Guid Id, string Code, string Libelle);
public sealed record NatureVentil(Guid Id, string Code, string Libelle, List<ElementVentil> Elements);
public sealed record GroupeVentil(Guid Id, string Code, string Libelle, List<NatureVentil> Natures);
public sealed record ArticleCle(Guid Id, string Cle);

public sealed class Article
{
    public Guid Id { get; init; }
    public string RefArticle { get; init; } = "";
    public string Libelle { get; set; } = "";
    public string RefArtFou { get; set; } = "";
    public string RefArtFab { get; set; } = "";
    public GroupeVentil? Groupe { get; set; }
    public bool NumSerieRequis { get; set; }
    public bool NumLotRequis { get; set; }
    public bool GererDLC { get; set; }
    public bool Disabled { get; set; }
    public bool GereStock { get; set; } = true;
    public string Unite { get; set; } = "";
    public decimal? PrixVente1 { get; set; }
    public decimal? QuMin { get; set; }
    public decimal? QuMax { get; set; }
    public string CodeStockDef { get; set; } = "";
    public string CodeCasierDef { get; set; } = "";
    public List<ArticleCle> Cles { get; } = [];
}

/// <summary>Ventilation codes + serial number (or DLC "yy/MM/dd") + lot number: a "lot" of an article.</summary>
public sealed record LotKey(string CodeVentil1, string CodeVentil2, string CodeVentil3, string NumSerie, string NumLot)
{
    public static LotKey Of(string? v1, string? v2, string? v3, string? numSerie, string? numLot) =>
        new(GalreVikStore.Up(v1), GalreVikStore.Up(v2), GalreVikStore.Up(v3), GalreVikStore.T(numSerie), GalreVikStore.T(numLot));
    public bool IsEmpty => (CodeVentil1 + CodeVentil2 + CodeVentil3 + NumSerie + NumLot).Length == 0;
    public bool Same(LotKey o) => GalreVikStore.Eq(CodeVentil1, o.CodeVentil1) && GalreVikStore.Eq(CodeVentil2, o.CodeVentil2)
        && GalreVikStore.Eq(CodeVentil3, o.CodeVentil3) && GalreVikStore.Eq(NumSerie, o.NumSerie) && GalreVikStore.Eq(NumLot, o.NumLot);
}

/// <summary>A lot record: the barcodes tied to one lot of an article.</summary>
public sealed class ArtLot
{
    public Guid IdArticle { get; init; }
    public LotKey Key { get; init; } = LotKey.Of("", "", "", "", "");
    public List<string> CodeBars { get; } = [];
}

public sealed class StockLine
{
    public Guid IdArticle { get; init; }
    public LotKey Key { get; init; } = LotKey.Of("", "", "", "", "");
    public string CodeStock { get; init; } = "";
    public string CodeCasier { get; init; } = "";
    public decimal QuStock { get; set; }
    public decimal QuPrep { get; set; }
    public decimal QuPret { get; set; }
    public decimal QuCas => QuStock - QuPrep - QuPret;
}

public sealed record PrintJob(int Id, string ResourceType, string Keys, string UserName, DateTime Time);

public sealed record ArticleCreateBody(string? CodeBar, bool IsCodeBarLot, string? RefArtFou, string? RefArtFab, string? Libelle,
    Guid? IdGroupeVentil, string? CodeVentil1, string? CodeVentil2, string? CodeVentil3, string? NumSerie, string? NumLot);

public sealed class GalreVikStore
{
    /// <summary>Query value meaning "ignore this criterion".</summary>
    public const string Ignore = "-i";

    public string DossierName { get; }
    public DossierInfo Dossier { get; }
    public string AppVersionMin { get; }
    public List<User> Users { get; }
    public List<Stock> Stocks { get; } = [];
    public List<Casier> Casiers { get; } = [];
    public List<NatureVentil> Natures { get; } = [];
    public List<GroupeVentil> Groupes { get; } = [];
    public List<Article> Articles { get; } = [];
    public List<ArtLot> Lots { get; } = [];
    public List<StockLine> StockLines { get; } = [];
    public List<PrintJob> PrintJobs { get; } = [];
    public Dictionary<string, Session> Sessions { get; } = [];
    /// <summary>Held by the server around each request: one request at a time changes the data.</summary>
    public SemaphoreSlim Gate { get; } = new(1, 1);

    /// <summary>Stable id of a seeded record: MD5 of "kind:KEY" (e.g. IdOf("article", "VIS-M6")).</summary>
    public static Guid IdOf(string kind, string key) => new(MD5.HashData(Encoding.UTF8.GetBytes($"{kind}:{key.ToUpperInvariant()}")));
    public static bool Eq(string? a, string? b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
    public static string Up(string? s) => (s ?? "").Trim().ToUpperInvariant();
    public static string T(string? s) => (s ?? "").Trim();
    public static bool Match(string criterion, string value) => criterion == Ignore || Eq(criterion, value);
    static ApiError Bad(string message, int code = 1010) => ApiError.BadRequest(message, code);
    /// <summary>Drops trailing zeros (20.0 → 20) so quantities read back as integers when they are.</summary>
    static decimal Norm(decimal d) => d / 1.000000000000000000000000000000000m;

    public static GalreVikStore Load(string path) =>
        new(JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))
            ?? throw new InvalidDataException($"Empty seed file {path}"));

    GalreVikStore(Seed seed)
    {
        DossierName = seed.DossierName;
        Dossier = seed.Dossier;
        AppVersionMin = seed.AppVersionMin;
        Users = seed.Users;
        var now = DateTime.Now;
        foreach (var s in seed.Stocks) Stocks.Add(new Stock(IdOf("stock", s.Code), s.Code, s.Libelle));
        foreach (var c in seed.Casiers)
        {
            var (cs, cc) = SplitCasier(c.Casier);
            var stock = Stocks.First(s => Eq(s.Code, cs));
            Casiers.Add(new Casier { Id = IdOf("casier", c.Casier), IdStock = stock.Id, CodeStock = stock.Code, CodeCasier = cc,
                Libelle = c.Libelle, CodeBar = c.CodeBar, Disabled = c.Disabled, DateCreation = now, DateMaj = now });
        }
        foreach (var n in seed.Natures)
            Natures.Add(new NatureVentil(IdOf("nature", n.Code), n.Code, n.Libelle,
                n.Elements.Select(e => new ElementVentil(IdOf("element", $"{n.Code}/{e.Code}"), e.Code, e.Libelle)).ToList()));
        foreach (var g in seed.Groupes)
            Groupes.Add(new GroupeVentil(IdOf("groupe", g.Code), g.Code, g.Libelle, g.Natures.Select(n => Natures.First(x => x.Code == n)).ToList()));
        foreach (var a in seed.Articles)
        {
            var (cs, cc) = a.Def is { Length: > 0 } def ? SplitCasier(def) : ("", "");
            var art = new Article
            {
                Id = IdOf("article", a.Ref), RefArticle = a.Ref, Libelle = a.Libelle, RefArtFou = a.RefFou ?? "", RefArtFab = a.RefFab ?? "",
                Groupe = a.Groupe is null ? null : Groupes.First(g => g.Code == a.Groupe), NumSerieRequis = a.NumSerie, NumLotRequis = a.NumLot,
                GererDLC = a.DLC, Disabled = a.Disabled, GereStock = !a.NoStock, Unite = a.Unite ?? "", PrixVente1 = a.Prix,
                QuMin = a.QuMin, QuMax = a.QuMax, CodeStockDef = cs, CodeCasierDef = cc,
            };
            art.Cles.AddRange((a.Cles ?? []).Select(c => new ArticleCle(IdOf("cle", $"{a.Ref}/{c}"), c)));
            Articles.Add(art);
        }
        foreach (var l in seed.Lots)
        {
            var lot = new ArtLot { IdArticle = IdOf("article", l.Ref), Key = LotKey.Of(l.V1, l.V2, l.V3, l.NumSerie, l.NumLot) };
            lot.CodeBars.Add(l.CodeBar);
            Lots.Add(lot);
        }
        foreach (var l in seed.StockLines)
        {
            var (cs, cc) = SplitCasier(l.Casier);
            StockLines.Add(new StockLine { IdArticle = IdOf("article", l.Ref), Key = LotKey.Of(l.V1, l.V2, l.V3, l.NumSerie, l.NumLot),
                CodeStock = cs, CodeCasier = cc, QuStock = l.QuStock, QuPrep = l.QuPrep, QuPret = l.QuPret });
        }
    }

    static (string, string) SplitCasier(string s) => s.Split('/') is [var a, var b] ? (a, b) : throw new InvalidDataException($"Casier '{s}': STOCK/CASIER expected");

    // ---- Sessions ----

    public Session Authenticate(string? userName, string? password, string machineName)
    {
        var user = Users.FirstOrDefault(u => Eq(u.UserName, T(userName)) && u.Password == (password ?? ""))
            ?? throw new ApiError(401, 1002, "Utilisateur ou mot de passe incorrect.");
        var session = new Session(Guid.NewGuid().ToString(), Convert.ToHexString(RandomNumberGenerator.GetBytes(24)), user, machineName, DateTime.Now);
        Sessions[session.Token] = session;
        return session;
    }

    // ---- Look-ups ----

    public Article Article(Guid id) => Articles.FirstOrDefault(a => a.Id == id) ?? throw ApiError.NotFound($"Article introuvable : {id}");
    public Article ArticleByRef(string refArticle) =>
        Articles.FirstOrDefault(a => Eq(a.RefArticle, T(refArticle))) ?? throw ApiError.NotFound($"Article introuvable : {refArticle}");
    public GroupeVentil Groupe(Guid id) => Groupes.FirstOrDefault(g => g.Id == id) ?? throw ApiError.NotFound($"Groupe de ventilation introuvable : {id}");
    public NatureVentil Nature(Guid id) => Natures.FirstOrDefault(n => n.Id == id) ?? throw ApiError.NotFound($"Nature de ventilation introuvable : {id}");
    public Casier? FindCasier(string codeStock, string codeCasier) => Casiers.FirstOrDefault(c => Eq(c.CodeStock, codeStock) && Eq(c.CodeCasier, codeCasier));
    Casier Casier(string codeStock, string codeCasier) => FindCasier(codeStock, codeCasier)
        ?? throw Bad(codeStock == "" && codeCasier == "" ? "Casier non renseigné." : $"Casier inconnu : {codeStock}/{codeCasier}.");
    public ArtLot? FindLot(string codeBar) => Lots.FirstOrDefault(l => l.CodeBars.Any(c => Eq(c, T(codeBar))));
    public bool HasCodeBar(Article a, string codeBar) =>
        a.Cles.Any(c => Eq(c.Cle, T(codeBar))) || Lots.Any(l => l.IdArticle == a.Id && l.CodeBars.Any(c => Eq(c, T(codeBar))));

    /// <summary>Articles found by a search, ordered by reference (see the GET articles route).</summary>
    public IEnumerable<Article> Search(string search, bool isBarcode, bool withDisabled, bool onlyStockAware)
    {
        search = T(search);
        var words = Fold(search).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return Articles
            .Where(a => (withDisabled || !a.Disabled) && (!onlyStockAware || a.GereStock))
            .Where(a => search == "" || a.Cles.Any(c => Eq(c.Cle, search)) || (!isBarcode &&
                (a.RefArticle.StartsWith(search, StringComparison.OrdinalIgnoreCase) || words.All(Fold(a.Libelle).Contains))))
            .OrderBy(a => a.RefArticle, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>Upper case without accents, for label searches.</summary>
    static string Fold(string s) =>
        new string(s.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).ToUpperInvariant();

    // ---- Stock ----

    /// <summary>Stock lines of an article matching the criteria ("" must equal empty, "-i" ignores the criterion).</summary>
    public IEnumerable<StockLine> Lines(Article a, string v1, string v2, string v3, string numSerie, string numLot, string codeStock, string codeCasier) =>
        StockLines.Where(l => l.IdArticle == a.Id && Match(v1, l.Key.CodeVentil1) && Match(v2, l.Key.CodeVentil2) && Match(v3, l.Key.CodeVentil3)
            && Match(numSerie, l.Key.NumSerie) && Match(numLot, l.Key.NumLot) && Match(codeStock, l.CodeStock) && Match(codeCasier, l.CodeCasier));

    public (decimal QuStock, decimal QuCas) Totals(Article a)
    {
        var lines = StockLines.Where(l => l.IdArticle == a.Id).ToList();
        return (lines.Sum(l => l.QuStock), lines.Sum(l => l.QuCas));
    }

    /// <summary>Checks that a lot fits the article: one element per nature of its group, serial/DLC/lot as required.</summary>
    public void CheckLot(Article a, LotKey k)
    {
        var natures = a.Groupe?.Natures ?? [];
        string[] codes = [k.CodeVentil1, k.CodeVentil2, k.CodeVentil3];
        for (var i = 0; i < 3; i++)
        {
            if (i >= natures.Count)
            {
                if (codes[i] != "") throw Bad($"L'article {a.RefArticle} n'a pas de ventilation {i + 1} (« {codes[i]} »).");
                continue;
            }
            if (codes[i] == "") throw Bad($"La ventilation « {natures[i].Libelle} » est obligatoire pour l'article {a.RefArticle}.");
            if (!natures[i].Elements.Any(e => Eq(e.Code, codes[i])))
                throw Bad($"« {codes[i]} » n'est pas un élément de la ventilation « {natures[i].Libelle} ».");
        }
        if (a.GererDLC)
        {
            if (k.NumSerie == "") throw Bad($"La DLC est obligatoire pour l'article {a.RefArticle}.");
            if (!DateTime.TryParseExact(k.NumSerie, "yy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                throw Bad($"DLC invalide : « {k.NumSerie} » (format aa/mm/jj attendu).");
        }
        else if (a.NumSerieRequis && k.NumSerie == "") throw Bad($"Le numéro de série est obligatoire pour l'article {a.RefArticle}.");
        else if (!a.NumSerieRequis && k.NumSerie != "") throw Bad($"L'article {a.RefArticle} ne gère pas de numéro de série.");
        if (a.NumLotRequis && k.NumLot == "") throw Bad($"Le numéro de lot est obligatoire pour l'article {a.RefArticle}.");
        if (!a.NumLotRequis && k.NumLot != "") throw Bad($"L'article {a.RefArticle} ne gère pas de numéro de lot.");
    }

    void CheckStockMove(Article a, LotKey k)
    {
        if (!a.GereStock) throw Bad($"L'article {a.RefArticle} ne gère pas de stock.");
        CheckLot(a, k);
    }

    StockLine Line(Article a, LotKey k, Casier c)
    {
        var line = StockLines.FirstOrDefault(l => l.IdArticle == a.Id && l.Key.Same(k) && Eq(l.CodeStock, c.CodeStock) && Eq(l.CodeCasier, c.CodeCasier));
        if (line == null)
            StockLines.Add(line = new StockLine { IdArticle = a.Id, Key = k, CodeStock = c.CodeStock, CodeCasier = c.CodeCasier });
        return line;
    }

    /// <summary>put=Single: the lot's available quantity (QuCas) in that casier becomes <paramref name="quCas"/>.</summary>
    public void SetQuantity(Article a, LotKey k, string codeStock, string codeCasier, decimal quCas)
    {
        CheckStockMove(a, k);
        var casier = Casier(codeStock, codeCasier);
        if (quCas < 0) throw Bad("La quantité ne peut pas être négative.");
        var line = Line(a, k, casier);
        line.QuStock = Norm(quCas + line.QuPrep + line.QuPret);
    }

    /// <summary>put=Pair: moves <paramref name="qu"/> of the lot from one casier to another.</summary>
    public void Move(Article a, LotKey k, string codeStock, string codeCasier, string codeStockTo, string codeCasierTo, decimal qu)
    {
        CheckStockMove(a, k);
        var from = Casier(codeStock, codeCasier);
        var to = Casier(codeStockTo, codeCasierTo);
        if (from == to) throw Bad($"Les casiers de départ et d'arrivée sont identiques ({from.CodeStock}/{from.CodeCasier}).");
        if (qu <= 0) throw Bad("La quantité à déplacer doit être supérieure à zéro.");
        var (src, dst) = (Line(a, k, from), Line(a, k, to));
        (src.QuStock, dst.QuStock) = (Norm(src.QuStock - qu), Norm(dst.QuStock + qu));
    }

    /// <summary>Sets the article's default casier; two empty codes clear it.</summary>
    public void SetDefault(Article a, string codeStock, string codeCasier)
    {
        if (codeStock == "" && codeCasier == "") { a.CodeStockDef = a.CodeCasierDef = ""; return; }
        var c = Casier(codeStock, codeCasier);
        (a.CodeStockDef, a.CodeCasierDef) = (c.CodeStock, c.CodeCasier);
    }

    // ---- Barcodes, articles, print jobs ----

    string? OwnerOf(string codeBar)
    {
        if (Casiers.FirstOrDefault(c => Eq(c.CodeBar, codeBar)) is { } c) return $"au casier {c.CodeStock}/{c.CodeCasier}";
        if (Articles.FirstOrDefault(a => a.Cles.Any(k => Eq(k.Cle, codeBar))) is { } a) return $"à l'article {a.RefArticle}";
        if (FindLot(codeBar) is { } l) return $"à un lot de l'article {Article(l.IdArticle).RefArticle}";
        return null;
    }

    void CheckBarcodeFree(string codeBar)
    {
        if (OwnerOf(codeBar) is { } owner) throw Bad($"Le code-barre {codeBar} est déjà associé {owner}.", 1011);
    }

    static string CheckedCodeBar(string? codeBar)
    {
        var cb = T(codeBar);
        if (cb == "") throw Bad("Le code-barre est obligatoire.");
        if (cb.Length > 25) throw Bad("Le code-barre ne doit pas dépasser 25 caractères.");
        return cb;
    }

    public ArtLot AddLotBarcode(Article a, LotKey k, string? codeBar)
    {
        var cb = CheckedCodeBar(codeBar);
        CheckLot(a, k);
        var lot = Lots.FirstOrDefault(l => l.IdArticle == a.Id && l.Key.Same(k));
        if (lot != null && lot.CodeBars.Any(c => Eq(c, cb))) return lot;
        CheckBarcodeFree(cb);
        if (lot == null) Lots.Add(lot = new ArtLot { IdArticle = a.Id, Key = k });
        lot.CodeBars.Add(cb);
        return lot;
    }

    public ArticleCle AddCle(Article a, string? codeBar)
    {
        var cb = CheckedCodeBar(codeBar);
        if (a.Cles.FirstOrDefault(c => Eq(c.Cle, cb)) is { } existing) return existing;
        CheckBarcodeFree(cb);
        var cle = new ArticleCle(Guid.NewGuid(), cb);
        a.Cles.Add(cle);
        return cle;
    }

    string NextRef()
    {
        for (var n = 1; ; n++)
            if (Articles.All(a => !Eq(a.RefArticle, $"ART{n:0000}"))) return $"ART{n:0000}";
    }

    public Article CreateArticle(ArticleCreateBody b)
    {
        string fou = T(b.RefArtFou), fab = T(b.RefArtFab), lib = T(b.Libelle), cb = T(b.CodeBar);
        if (fou + fab + lib + cb == "")
            throw Bad("Renseignez au moins une de ces informations : référence fournisseur, référence fabricant, libellé ou code-barre.");
        if (fou.Length > 40 || fab.Length > 40) throw Bad("Les références fournisseur et fabricant ne doivent pas dépasser 40 caractères.");
        if (lib.Length > 100) throw Bad("Le libellé ne doit pas dépasser 100 caractères.");
        if (cb != "") CheckedCodeBar(cb);
        GroupeVentil? g = null;
        if (b.IdGroupeVentil is { } idg && idg != Guid.Empty)
            g = Groupes.FirstOrDefault(x => x.Id == idg) ?? throw Bad($"Groupe de ventilation inconnu : {idg}.");
        var k = g == null ? LotKey.Of("", "", "", b.NumSerie, b.NumLot) : LotKey.Of(b.CodeVentil1, b.CodeVentil2, b.CodeVentil3, b.NumSerie, b.NumLot);
        if (k.NumSerie.Length > 25 || k.NumLot.Length > 25) throw Bad("Les numéros de série et de lot ne doivent pas dépasser 25 caractères.");
        var a = new Article { Id = Guid.NewGuid(), RefArticle = NextRef(), Libelle = lib, RefArtFou = fou, RefArtFab = fab, Groupe = g,
            NumSerieRequis = k.NumSerie != "", NumLotRequis = k.NumLot != "" };
        CheckLot(a, k);
        if (cb != "") CheckBarcodeFree(cb);
        Articles.Add(a);
        if (cb != "" && b.IsCodeBarLot && !k.IsEmpty) AddLotBarcode(a, k, cb);
        else if (cb != "") AddCle(a, cb);
        return a;
    }

    public PrintJob AddPrintJob(string? resourceType, string? keys, string userName)
    {
        var type = T(resourceType);
        if (type == "") throw Bad("Le type de ressource à imprimer est obligatoire.");
        var list = T(keys).Split([',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (list.Length == 0) throw Bad("Aucune clé à imprimer.");
        foreach (var key in list)
            if (!Guid.TryParse(key, out var id) || Articles.All(a => a.Id != id)) throw Bad($"Article inconnu : {key}.");
        var job = new PrintJob(PrintJobs.Count + 1, type, string.Join(";", list), userName, DateTime.Now);
        PrintJobs.Add(job);
        return job;
    }

    // ---- Seed file shape (see seed.json) ----

    sealed record Seed(string AppVersionMin, string DossierName, DossierInfo Dossier, List<User> Users, List<SeedStock> Stocks,
        List<SeedCasier> Casiers, List<SeedNature> Natures, List<SeedGroupe> Groupes, List<SeedArticle> Articles,
        List<SeedLot> Lots, List<SeedLine> StockLines);
    sealed record SeedStock(string Code, string Libelle);
    sealed record SeedCasier(string Casier, string Libelle, string CodeBar, bool Disabled);
    sealed record SeedElement(string Code, string Libelle);
    sealed record SeedNature(string Code, string Libelle, List<SeedElement> Elements);
    sealed record SeedGroupe(string Code, string Libelle, List<string> Natures);
    sealed record SeedArticle(string Ref, string Libelle, string? Unite, decimal? Prix, List<string>? Cles, string? Def, string? Groupe,
        bool NumSerie, bool NumLot, bool DLC, bool Disabled, bool NoStock, string? RefFou, string? RefFab, decimal? QuMin, decimal? QuMax);
    sealed record SeedLot(string Ref, string? V1, string? V2, string? V3, string? NumSerie, string? NumLot, string CodeBar);
    sealed record SeedLine(string Ref, string? V1, string? V2, string? V3, string? NumSerie, string? NumLot, string Casier,
        decimal QuStock, decimal QuPrep, decimal QuPret);
}
