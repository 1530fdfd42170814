using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SOLRELIO.GalreVik.Mobile.Common.Audio;
using SOLRELIO.GalreVik.Mobile.Common.Extensions;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Dialogs;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.Navigation;
using SOLRELIO.Sys.Special;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;

using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Controllers
{
    /// <summary>
    /// Types de réponses possibles pour ArticleVentilController.SearchArticle()
    /// </summary>
    public enum SearchArticleResponse
    {
        Ok,
        Cancel,
        NotFound,
        Navigate,
    }

    /// <summary>
    /// Options pour de numéros de série/DLC/numéro de lot
    /// </summary>
    public class SerialLotOptions
    {
        public bool NumSerieRequis { get; set; }
        public bool NumLotRequis { get; set; }
        public bool GererDLC { get; set; }
        public bool WithVentilLotsNegatives { get; set; }
    }

    /// <summary>
    /// Contrôleur modal pour la tâche 'Rechercher un article' avec panneau de choix des ventilations et/ou numéro de série/DLC/numéro de lot
    /// </summary>
    /// <remarks>
    /// Utilisé par StockEntryViewModel et NewArticleViewModel
    /// </remarks>
    public class ArticleVentilController
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly AppSettings _appSettings;
        private readonly ProxyBase _proxy;
        private readonly IAudio _audioService;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="pageDialogService"></param>
        /// <param name="navigationService"></param>
        /// <param name="dialogService"></param>
        /// <param name="appSettings"></param>
        /// <param name="proxy"></param>
        public ArticleVentilController(IPageDialogService pageDialogService, INavigationService navigationService, IDialogService dialogService, AppSettings appSettings, IProxy proxy)
        {
            this._pageDialogService = pageDialogService;
            this._navigationService = navigationService;
            // The proxy is cast before the null check, so a non-null proxy that is not a ProxyBase
            // throws InvalidCastException instead.
            this._dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this._appSettings = appSettings;
            this._proxy = (ProxyBase)proxy ?? throw new ArgumentNullException(nameof(proxy));
            // The audio service is resolved from the Xamarin.Forms DependencyService, not
            // injected.
            this._audioService = DependencyService.Get<IAudio>();
        }

        /// <summary>
        /// Recherche d'article avec sélection des ventilations(au besoin) ET du N° de série/DLC/N° lot(au besoin).
        ///  Eventuel navigation vers la page 'BrowseArticlesPage'.
        /// </summary>
        /// <param name="search">Article recherché</param>
        /// <param name="isBarCode">Flag indiquant si l'article est un codeBarre(Ean13)</param>
        /// <param name="associateUnknownBarCode">Flag indiquant la possibilité d'associer une chaine inconnue(Nouveau code barre) ou de créer un nouveau article en cas d'aucunes correspondances</param>
        /// <param name="withNegatives">Utiliser les lots en négatif</param>
        /// <returns></returns>
        public async Task<(SearchArticleResponse response, IArtIdRefVentilLot artLot)> SearchArticle(string search, bool isBarCode, bool associateUnknownBarCode, bool withNegatives)
        {
            // Validation EAN13
            if (!isBarCode && Ean13.IsValidEan13(search))
            {
                isBarCode = true;
            }

            if (isBarCode)
            {
                // A barcode that resolves directly to an article lot returns at once, with no
                // ventilation or serial dialog.
                var artLotFromCB = await _proxy.GetArtLotAsync(search);
                if (artLotFromCB != null)
                {
                    return (SearchArticleResponse.Ok, artLotFromCB);
                }
            }

            // Recherche de l'article
            var articles = await _proxy.GetArticlesAsync(search, 0, _appSettings.FixedListMaxCount, isBarCode, false, true);

            if (articles.Count == 0)
            {
                // Article non trouvé...
                var notFoundResult = await NotFoundHandler(search, isBarCode, associateUnknownBarCode, withNegatives);
                return (notFoundResult, null);
            }

            if (articles.Count == 1)
            {
                // Article trouvé...
                var artLot = await this.GetArtLotDialogs(articles[0], stockCasier: null, withNegatives);
                // A null from the dialogs means the user cancelled at some step, so nothing
                // partial is returned.
                return artLot != null ? (SearchArticleResponse.Ok, artLot) : (SearchArticleResponse.Cancel, null);
            }

            // Plusieurs articles trouvés
            var navParameters = new NavigationParameters
            {
                { "Articles", articles },
                { "GetVentilSerLot", true }
            };

            if (isBarCode)
            {
                // The scanned barcode is passed on so the browse page can use it after the user
                // picks an article.
                navParameters.Add("CustomData", search);
            }
            // Navigation errors are thrown, so Navigate is returned only after a successful
            // navigation.
            await _navigationService.Navigate2Async(ViewNames.BrowseArticles, navParameters);
            return (SearchArticleResponse.Navigate, null);
        }

        // Article non trouvé...
        private async Task<SearchArticleResponse> NotFoundHandler(string search, bool isBarCode, bool associateUnknownBarCode, bool withNegatives)
        {
            // Beep erreur
            _audioService.Beep();

            // The association or creation choice is offered only for barcodes, and only when the
            // caller allows it.
            if (isBarCode & associateUnknownBarCode)
            {
                // Propose l'assistant 'associer code-barre à article' ou de créer un nouvel article
                var action = await _pageDialogService.DisplayActionSheetAsync(
                    string.Format(Resources.UnknownArticleCodeBar, search),
                    Resources.Cancel,
                    null,
                    Resources.AssociateCbToArt, Resources.CreateArticle);

                // A dismissed sheet and the Cancel button both fall through to NotFound.
                if (action != null && action != Resources.Cancel)
                {
                    var viewName = action == Resources.AssociateCbToArt ? ViewNames.AssociateCodeBar : ViewNames.CreateArticle;
                    var navParameters = new NavigationParameters
                    {
                        { "CodeBar", search },
                        { "WithNegatives", withNegatives }
                    };

                    await _navigationService.Navigate2Async(viewName, navParameters);
                    return SearchArticleResponse.Navigate;
                }
            }

            return SearchArticleResponse.NotFound;
        }

        /// <summary>
        /// Appel des dialogues(Ventilations ET/OU numéro de série/numéro de lot/DLC) modaux de sélection en fonction
        /// articles recherché
        /// </summary>
        /// <param name="idArticle">Article recherché</param>
        /// <param name="stockCasier">Stock-Casier courant</param>
        /// <param name="withNegatives">Utiliser les lots en négatif</param>
        /// <remarks>Utilisé par SearchArticle(),NewArticleViewModel</remarks>
        /// <returns>Un objet 'ArtIdRefVentilLot'(nullable)</returns>
        public async Task<IArtIdRefVentilLot> GetArtLotDialogs(Guid idArticle, IStockCasier stockCasier, bool withNegatives)
        {
            // An unknown id gives a null article, which the overload returns as null, the same as
            // a cancellation.
            var artInfo = await _proxy.GetArticleByIdAsync(idArticle);
            return await this.GetArtLotDialogs(artInfo, stockCasier, withNegatives);
        }

        /// <summary>
        /// Appel des dialogues(Ventilations ET/OU numéro de série/numéro de lot/DLC) modaux de sélection en fonction
        /// articles recherché
        /// </summary>
        /// <param name="articleInfo">Article recherché</param>
        /// <param name="stockCasier">Stock-Casier courant</param>
        /// <param name="withNegatives">Utiliser les lots en négatif</param>
        /// <returns>Un objet 'ArtIdRefVentilLot'(nullable)</returns>
        public async Task<IArtIdRefVentilLot> GetArtLotDialogs(IArticleKeyAttrib articleInfo, IStockCasier stockCasier, bool withNegatives)
        {
            if (articleInfo == null) { return null; }

            Guid idArticle = articleInfo.IdArticle;
            var artLot = new ArtIdRefVentilLot
            {
                IdArticle = idArticle,
                RefArticle = articleInfo.RefArticle
            };

            // Ventilations are chosen before the serial or lot, because artLot is passed to the
            // serial/lot dialog as its ventilation.
            if (articleInfo.IsVentil)
            {
                // Dialogue : Choix des ventilations
                var ventil = await PickArticleVentils(idArticle);
                if (ventil == null) { return null; }   // Annulé

                artLot.SetVentil(ventil);
            }

            // Dialogue ; Sélection lot/numéro de série
            if (articleInfo.NumSerieRequis || articleInfo.NumLotRequis || articleInfo.GererDLC)
            {
                var editSerialLotOptions = new SerialLotOptions
                {
                    NumSerieRequis = articleInfo.NumSerieRequis,
                    NumLotRequis = articleInfo.NumLotRequis,
                    GererDLC = articleInfo.GererDLC,
                    WithVentilLotsNegatives = withNegatives
                };
                var serialLot = await EditSerialLotDialog(idArticle, artLot, stockCasier, editSerialLotOptions);
                if (serialLot == null) { return null; }   // Annulé

                artLot.SetSerialLot(serialLot);
            }

            return artLot;
        }

        /// <summary>
        /// Sélection interactive des code des ventilations dans un dialogue modal
        /// </summary>
        /// <param name="idArticle">Id article</param>
        /// <remarks>Utilisé par StockEntryViewModel</remarks>
        /// <returns>Ventilations, ou null en cas d'annulation</returns>
        public async Task<IVentilation> PickArticleVentils(Guid? idArticle)
        {
            // Null is returned for a missing id, a missing group, or a cancel at any of the three
            // levels.
            if (!idArticle.HasValue) { return null; }

            var groupeVentil = await _proxy.GetGroupeVentilByIdArticleAsync(idArticle);
            if (groupeVentil == null) { return null; }

            var ventil = new Ventilation();

            Guid? idVentil1 = null;

            if (groupeVentil.NatureVentil1 != null)
            {
                var ventil1 = await _proxy.GetArticleVentils1Async(idArticle);
                var ret = await GetVentil(groupeVentil.NatureVentil1.Libelle, ventil1);
                if (ret == null) { return null; }

                idVentil1 = ret.Id;
                ventil.CodeVentil1 = ret.Code;
            }

            if (groupeVentil.NatureVentil2 != null)
            {
                // Level-2 choices depend on the level-1 choice; idVentil1 stays null when the
                // group has no first nature.
                var ventil2 = await _proxy.GetArticleVentils2Async(idArticle, idVentil1);
                var ret = await GetVentil(groupeVentil.NatureVentil2.Libelle, ventil2);
                if (ret == null) { return null; }

                ventil.CodeVentil2 = ret.Code;
            }

            if (groupeVentil.NatureVentil3 != null)
            {
                // Level 3 is queried by article only, independently of the earlier choices.
                var ventil3 = await _proxy.GetArticleVentils3Async(idArticle);
                var ret = await GetVentil(groupeVentil.NatureVentil3.Libelle, ventil3);
                if (ret == null) { return null; }

                ventil.CodeVentil3 = ret.Code;
            }

            return ventil;
        }

        // Obtient une ventilation.
        // Retourne une instance d'une ventilation avec des champs à null si la liste des items est vide
        // Retourne null en cas d'annulation
        private async Task<ElementVentil> GetVentil(string natureLibelle, IList<ElementVentil> items)
        {
            // An empty list skips the dialog, but a null list is treated as a caller error.
            if (items == null) { throw new ArgumentNullException(nameof(items)); }
            if (items.Count == 0) { return new ElementVentil(); }

            // Dialogue de sélection de la ventilation
            var dlgParams = new DialogParameters
            {
                { "Title", natureLibelle },
                { "Items", items },
            };

            var dlgResult = await _dialogService.ShowDialog2Async(ViewNames.ElementVentilPicker, dlgParams);
            // The picker signals a cancel with no result parameters; dialog errors have already
            // been thrown by ShowDialog2Async.
            if (dlgResult == null || dlgResult.Parameters.Count == 0) { return null; }  // Cancel

            // Ajout aux valeurs de la ventilation
            return new ElementVentil
            {
                Id = dlgResult.Parameters.GetValue<Guid>("Id"),
                Code = dlgResult.Parameters.GetValue<string>("Code") ?? string.Empty
            };
        }

        /// <summary>
        /// Edité les ventilations grâce à un dialogue modal
        /// </summary>
        /// <param name="idArticle">Id article</param>
        /// <param name="currentVentil">Valeurs courantes des ventilations</param>
        /// <returns>Ventilations, ou null en cas d'annulation</returns>
        /// <remarks>Utilisé par StockEntryViewModel</remarks>
        public async Task<IVentilation> EditVentilDialog(Guid idArticle, IVentilation currentVentil)
        {
            var editParams = new EditVentilParameters
            {
                IdArticle = idArticle,
                Ventilation = currentVentil
            };

            var dlgParams = new DialogParameters
            {
                { "EditParameters", editParams }
            };

            var dlgResult = await _dialogService.ShowDialog2Async(ViewNames.EditVentil, dlgParams);
            // The same cancel convention as the picker applies: a null result or no parameters.
            if (dlgResult == null || dlgResult.Parameters.Count == 0) { return null; } // Cancel

            return dlgResult.Parameters.GetValue<IVentilation>("Ventil");
        }

        /// <summary>
        /// Edité un numéro de série/DLC/n° de lot grâce à un dialogue modal
        /// </summary>
        /// <param name="idArticle">Id article</param>
        /// <param name="ventil">Ventilations de l'article</param>
        /// <param name="stockCasier">optional</param>
        /// <param name="options">Options</param>
        /// <returns>ISerialLot, ou null en cas d'annulation</returns>
        /// <remarks>Utilisé par StockEntryViewModel</remarks>
        public async Task<ISerialLot> EditSerialLotDialog(Guid idArticle, IVentilation ventil, IStockCasier stockCasier, SerialLotOptions options)
        {
            // Starts the dialog with no current serial/lot values.
            return await this.EditSerialLotDialog(idArticle, ventil, null, stockCasier, options);
        }

        /// <summary>
        /// Edité un numéro de série/DLC/n° de lot grâce à un dialogue modal
        /// </summary>
        /// <param name="idArticle">Id article</param>
        /// <param name="ventil">Ventilations de l'article</param>
        /// <param name="currentSerialLot">Valeurs courantes de numéro de série/n° de lot</param>
        /// <param name="stockCasier">optional</param>
        /// <param name="options">Options</param>
        /// <returns>ISerialLot, ou null en cas d'annulation</returns>
        /// <remarks>Utilisé par StockEntryViewModel</remarks>
        public async Task<ISerialLot> EditSerialLotDialog(Guid idArticle, IVentilation ventil, ISerialLot currentSerialLot, IStockCasier stockCasier, SerialLotOptions options)
        {
            var editParams = new EditSerialLotParameters
            {
                IdArticle = idArticle,
                Ventilation = ventil,
                SerialLot = currentSerialLot,
                StockCasier = stockCasier,
                Options = options
            };

            var dlgParams = new DialogParameters
            {
                { "EditParameters", editParams }
            };

            var dlgResult = await _dialogService.ShowDialog2Async(ViewNames.EditSerialLot, dlgParams);
            // Cancel is reported as a null result or no parameters; otherwise "SerialLot" holds
            // the edited value.
            if (dlgResult == null || dlgResult.Parameters.Count == 0) { return null; } // Cancel

            return dlgResult.Parameters.GetValue<ISerialLot>("SerialLot");
        }
    }
}
