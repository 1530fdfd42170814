using System;
using System.IO;
using System.Linq;
using System.Text;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.AppHelpers
{
    /// <summary>
    /// Contient des formats de données standads
    /// </summary>
    public static class FormatHelper
    {
        /// <summary>
        /// Shared separator for every combined text in this class. Combine, CasierText and the
        /// ventilation and lot texts all insert it, so changing it changes every formatted line at
        /// once.
        /// </summary>
        public static readonly string Separateur = " • ";

        /// <summary>
        /// Numérique format (std .Net) en fonction des préférences de l'utilisateur
        /// </summary>
        /// <param name="decimales">Decimales préférences</param>
        /// <returns>un format numérique .net</returns>
        public static string NumFormat(int decimales)
        {
            // Builds a standard .NET numeric format string. For example, 2 gives "n2", which
            // formats 1234.5 as "1,234.50" under en-US.
            return $"n{decimales}";
        }

        /// <summary>
        /// Constuction d'une chaine à partir d'un label et d'une donnée
        /// </summary>
        /// <param name="label">Label</param>
        /// <param name="data">Donnée</param>
        /// <returns>(Label + " : " + data), ou null si la donnée est null</returns>
        public static string LabelData(string label, string data)
        {
            // Returns null rather than an empty string when data is missing, so callers can drop
            // the whole line. ("Lot", "") gives null; ("Lot", "A1") gives "Lot : A1".
            return (string.IsNullOrEmpty(data)) ? null : (label + " : " + data);
        }

        /// <summary>
        /// Référence d'un document
        /// </summary>
        /// <param name="codeJou">Code journal</param>
        /// <param name="numDoc">Numéro de document</param>
        /// <returns>(Code journal + ' ' + Numéro de document)</returns>
        public static string RefDoc(string codeJou, int numDoc)
        {
            // ("VT", 42) gives "VT 42". Nothing is trimmed, so a null journal code leaves a
            // leading space.
            return $"{codeJou} {numDoc}";
        }

        /// <summary>
        /// Combinaison d'un alias et d'un nom
        /// </summary>
        /// <param name="alias">Alias</param>
        /// <param name="nom">Nom</param>
        /// <returns>Nom + ' ' + '(' + Alias + ')</returns>
        public static string AliasNom(string alias, string nom)
        {
            // Trim only strips outer spaces, so an empty alias still leaves "()": ("", "Name")
            // gives "Name ()". A null nom gives "(A)" once trimmed.
            return (nom + " (" + alias + ")").Trim();
        }

        /// <summary>
        /// Code et libellé du stock et du casier
        /// </summary>
        /// <param name="codeStock">Code stock</param>
        /// <param name="codeCasier">Code casier</param>
        /// <returns>Code stock + Séparateurs + Code casier</returns>
        public static string CasierText(string codeStock, string codeCasier)
        {
            // Without a stock, the casier is ignored and only the unclassified label is returned.
            if (string.IsNullOrEmpty(codeStock)) { return Resources.Unclassified; }

            // ("S1", "C3") gives "S1 • C3". A missing casier falls back to the unclassified label
            // after the separator.
            return (codeStock + FormatHelper.Separateur + FormatHelper.StockOrCasierText(codeCasier)).Trim();
        }

        /// <summary>
        /// Code et libellé du stock et du casier
        /// </summary>
        /// <param name="codeStock">Code stock</param>
        /// <param name="codeCasier">Code casier</param>
        /// <param name="isDefault">Valeur par défaut</param> 
        /// <returns>Code stock + Séparateurs + Code casier + (defaut)</returns>
        public static string CasierText(string codeStock, string codeCasier, bool isDefault)
        {
            // A null def appends nothing, and Trim removes the space added before it, so a
            // non-default casier has no trailing blank.
            var def = isDefault ? Resources.DefaultInParenth : null;
            return (FormatHelper.CasierText(codeStock, codeCasier) + " " + def).Trim();
        }

        /// <summary>
        /// Code ou 'Non classé' si null/empty
        /// </summary>
        /// <param name="code">Code à tester</param>
        /// <returns>Code, 'Non classé' si null/empty</returns>
        public static string StockOrCasierText(string code)
        {
            return string.IsNullOrEmpty(code) ? Resources.Unclassified : code;
        }

        /// <summary>
        /// Liste des références d'un articles séparées par un séparateur
        /// </summary>
        /// <param name="refArticle">Référence article client</param>
        /// <param name="refArtFou">Référence article fournisseur</param>
        /// <param name="refArtFab">Référence article fabricant</param>
        /// <returns>Liste des référence séparées par un séparateur</returns>
        public static string References(string refArticle, string refArtFou, string refArtFab)
        {
            // Order is client, then supplier, then manufacturer reference, with empty ones
            // skipped. ("A", "", "F") gives "A • F".
            return FormatHelper.Combine(refArticle, refArtFou, refArtFab);
        }

        /// <summary>
        /// Référence article + Référence article + Clé des ventilations
        /// </summary>
        /// <param name="refArticle">Article</param>
        /// <param name="codeVentil1">Code ventillation1, optionnel</param>
        /// <param name="codeVentil2">Code ventillation2, optionnel</param>
        /// <param name="codeVentil3">Code ventillation3, optionnel</param>
        /// <returns>RefArticle • CV1 | CV1-CV2-CV3</returns>
        public static string RefArtVtl(string refArticle, string codeVentil1, string codeVentil2, string codeVentil3)
        {
            var sb = new StringBuilder(refArticle);

            var vtx = FormatHelper.Combine(codeVentil1, codeVentil2, codeVentil3);
            // Only the first ventilation code decides whether anything is appended. If it is
            // empty, codes 2 and 3 are not shown even when set.
            if (!string.IsNullOrEmpty(codeVentil1))
            {
                // The codes are joined with the same separator as the reference, so ("R", "B",
                // "M", null) gives "R • B • M".
                sb.Append(FormatHelper.Separateur).Append(vtx);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Début la chaine par le libellé suivit du séparateur puis concatène les ventilation si elles ne sont pas vide
        /// </summary>
        /// <param name="libelle">Libellé article</param>
        /// <param name="codeVentil1">Code ventillation1, optionnel</param>
        /// <param name="codeVentil2">Code ventillation2, optionnel</param>
        /// <param name="codeVentil3">Code ventillation3, optionnel</param>
        /// <returns>Libellé • CV1-CV2-CV3</returns>
        public static string LibelleAndVentilText(string libelle, string codeVentil1, string codeVentil2, string codeVentil3)
        {
            var sb = new StringBuilder(libelle);

            var vtx = FormatHelper.Combine(codeVentil1, codeVentil2, codeVentil3);
            // Here the combined text decides, so any non-empty code adds the suffix. ("Shirt",
            // null, "M", null) gives "Shirt • M".
            if (!string.IsNullOrEmpty(vtx))
            {
                sb.Append(FormatHelper.Separateur).Append(vtx);
            }

            return sb.ToString();

        }

        /// <summary>
        /// Concatène les ventilation en ignorant celles vides
        /// </summary>
        /// <param name="codeVentil1">Code ventillation1, optionnel</param>
        /// <param name="codeVentil2">Code ventillation2, optionnel</param>
        /// <param name="codeVentil3">Code ventillation3, optionnel</param>
        /// <returns>CV1-CV2-CV3</returns>
        public static string VentilText(string codeVentil1, string codeVentil2, string codeVentil3)
        {
            return FormatHelper.Combine(codeVentil1, codeVentil2, codeVentil3);
        }

        /// <summary>
        /// Numéro de série/numéro de lot
        /// </summary>
        /// <param name="numSerie">Numéro de série</param>
        /// <param name="numLot">Numéro de lot</param>
        /// <returns>SN : numSerie • Lot : numLot, ou 'SN : numSerie', ou 'Lot : NumLot', ou une chaine vide</returns>
        public static string SerialLotText(string numSerie, string numLot, bool twoLines = false)
        {
            // twoLines replaces the separator with a line break sequence. It is only placed
            // between the two parts, never at the end.
            var sep = twoLines ? "\n\r" : FormatHelper.Separateur;

            var ssl = new StringBuilder();

            if (!string.IsNullOrEmpty(numSerie))
            {
                ssl.Append(Resources.SN).Append(" : ").Append(numSerie);
            }

            if (!string.IsNullOrEmpty(numLot))
            {
                // A separator is added only when a serial was written, so a lot alone has no
                // leading separator. Both empty gives "".
                if (ssl.Length > 0)
                {
                    ssl.Append(sep);
                }

                ssl.Append(Resources.Lot).Append(" : ").Append(numLot);
            }

            return ssl.ToString();
        }

        /// <summary>
        /// DLC/numéro de lot
        /// </summary>
        /// <param name="dlc">DLC</param>
        /// <param name="numLot">Numéro de lot</param>
        /// <returns>DLC : dlc • Lot : numLot, ou 'DLC : dlc', ou 'Lot : NumLot', ou une chaine vide</returns>
        public static string DlcLotText(string dlc, string numLot, bool twoLines = false)
        {
            // Same building rules as SerialLotText, with the DLC label placed first.
            var sep = twoLines ? "\n\r" : FormatHelper.Separateur;

            var ssl = new StringBuilder();

            if (!string.IsNullOrEmpty(dlc))
            {
                ssl.Append(Resources.Dlc).Append(" : ").Append(dlc);
            }

            if (!string.IsNullOrEmpty(numLot))
            {
                if (ssl.Length > 0)
                {
                    ssl.Append(sep);
                }

                ssl.Append(Resources.Lot).Append(" : ").Append(numLot);
            }

            return ssl.ToString();
        }

        /// <summary>
        /// Code et libellé de l'élément de ventilation
        /// </summary>
        /// <param name="code">Code de l'élément de ventilation</param>
        /// <param name="libelle">Libellée de l'élément de ventilation</param>
        /// <returns>Libellé + '(' + Code ')</returns>
        public static string ElementVentilText(string code, string libelle)
        {
            // An empty code returns the "none" resource whatever the libelle is.
            if (string.IsNullOrEmpty(code))
            {
                return Resources.NoneInParenthesis;
            }

            // ("X", "Red") gives "Red (X)". A null libelle gives "(X)" once trimmed.
            return (libelle + " (" + code + ")").Trim();
        }

        /// <summary>
        /// Convertit un tableau d'octets en une image ImageSorce
        /// </summary>
        /// <param name="artImage">Tableau d'octets représentant une image</param>
        /// <returns>ImageSource représentant l'image de l'article, ou l'image par défaut pour un article pas d'image enregistré ou signature vide</returns>
        public static ImageSource GetArtImageSource(ArtImage artImage)
        {
            // A null artImage or an empty byte array falls back to the bundled default image.
            if (artImage?.Image.Length > 0)
            {
                // The factory opens a new stream on every call, so the source can be loaded more
                // than once from the same bytes.
                return ImageSource.FromStream(() => new MemoryStream(artImage.Image));
            }

            // Image par défaut SI article sans image ou signature vide
            return ImageSource.FromFile("article.png");
        }

        /// <summary>
        /// Text de l'inventaire périodique
        /// </summary>
        /// <param name="invGroupId">Numéro de l'inventaire périodique</param>
        /// <param name="invGroupStartDate">Date de début de l'inventaire périodique</param>
        /// <param name="invGroupEndDate">Date de fin de l'inventaire périodique</param>
        /// <returns>N°: invGroupId</returns>
        public static string InvGroupText(int? invGroupId, DateTime? invGroupStartDate, DateTime? invGroupEndDate)
        {
            // The resource pattern decides which of the three values appear and in what form. Null
            // arguments format as empty text.
            return string.Format(Resources.InvGroupTextPattern, invGroupId, invGroupStartDate, invGroupEndDate);
        }

        /// <summary>
        /// Combine les textes passées en paramètre en les séparant par un séparateur et en ignorant les textes null ou vides.
        /// </summary>
        /// <param name="textes">Textes</param>
        /// <returns>La concaténation de textes passées en paramètres avec un séparateur</returns>
        public static string Combine(params string[] textes)
        {
            var ss = new StringBuilder();

            foreach (var t in textes)
            {
                // Null and empty entries are skipped entirely, so separators never double. ("A",
                // null, "", "B") gives "A • B"; all empty gives "".
                if (!string.IsNullOrEmpty(t))
                {
                    if (ss.Length > 0)
                    {
                        ss.Append(Separateur);
                    }
                    ss.Append(t);
                }
            }

            return ss.ToString();
        }
    }
}
