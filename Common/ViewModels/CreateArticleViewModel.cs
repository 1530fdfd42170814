/*
 * Backs the article-creation screen. On arrival it reads an optional bar code, sets the title and
 * loads the ventilation groups. Picking a group fetches that group's details, which turn on up to
 * three nature pickers, fill their labels and element lists, and decide whether the serial/lot
 * fields show. Saving checks the form, maps this view model to an ArticleCreateShort, creates the
 * article through the proxy, and navigates back carrying the new article's id, reference,
 * ventilation codes and serial/lot. CanNavigate blocks a second save while one is running and is
 * set back to true on each failed save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using System.Threading.Tasks;
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.Sys.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    /// <summary>
    /// Screen state and commands for creating an article, with validation attributes on the input
    /// properties and cross-field checks in ValidateModel.
    /// </summary>
    public class CreateArticleViewModel : ViewModelBase
    {
        #region Fields

        private string _refArtFou;
        private string _refArtFab;
        private string _libelle;
        private string _codeBar;

        private GroupeVentilListItem _selectedGroupeVentil;
        private bool _isCodeBarLot;
        private ElementVentil _selectedElemVentil1;
        private ElementVentil _selectedElemVentil2;
        private ElementVentil _selectedElemVentil3;

        private string _numSerie;
        private string _numLot;

        private bool _hasLot;
        private bool _hasGroupe;
        private bool _hasNature1;
        private bool _hasNature2;
        private bool _hasNature3;

        private string _libNature1;
        private string _libNature2;
        private string _libNature3;

        private IList<GroupeVentilListItem> _groupesVentils;
        private IList<ElementVentil> _elementsVentils1;
        private IList<ElementVentil> _elementsVentils2;
        private IList<ElementVentil> _elementsVentils3;

        /// <summary>
        /// Held as ProxyBase, not IProxy, because the constructor casts it.
        /// </summary>
        private readonly ProxyBase _proxy;
        private readonly IMapper _mapper;

        #endregion

        #region Properties

        #region Model

        [StringLengthLoc(40)]
        [Display(Name = nameof(RefArtFou))]
        public string RefArtFou { get => _refArtFou; set => SetProperty(ref _refArtFou, value); }

        [StringLengthLoc(40)]
        [Display(Name = nameof(RefArtFab))]
        public string RefArtFab { get => _refArtFab; set => SetProperty(ref _refArtFab, value); }

        [StringLengthLoc(100)]
        [Display(Name = nameof(Libelle))]
        public string Libelle { get => _libelle; set => SetProperty(ref _libelle, value); }

        /// <summary>
        /// The display key is "BarCode", not the property name, so messages for this field use that
        /// key.
        /// </summary>
        [StringLengthLoc(25)]
        [Display(Name = "BarCode")]
        public string CodeBar { get => _codeBar; set => SetProperty(ref _codeBar, value); }

        public GroupeVentilListItem SelectedGroupeVentil
        {
            get => _selectedGroupeVentil;
            // The async lambda becomes a fire-and-forget callback, so this try/catch is the only
            // place its failures are caught; they are shown in Message instead of being lost.
            set => SetProperty(ref _selectedGroupeVentil, value, async () =>
            {
                try
                {
                    await GroupeVentilChangedAsync(value);
                }
                catch (Exception ex)
                {
                    Message = UserNotification.GetExceptionMessage(ex);
                }
            });
        }

        /// <summary>
        /// Kept equal to HasLot by SetHasLot, even though it has a public setter.
        /// </summary>
        public bool IsCodeBarLot { get => _isCodeBarLot; set => SetProperty(ref _isCodeBarLot, value); }

        /// <summary>
        /// Required only while the current group has a first nature; the error message names the
        /// field by LibNature1. The same pattern applies to the next two pickers.
        /// </summary>
        [RequiredIfLoc(nameof(HasNature1), true, DisplayProp = nameof(LibNature1))]
        public ElementVentil SelectedElemVentil1 { get => _selectedElemVentil1; set => SetProperty(ref _selectedElemVentil1, value); }

        [RequiredIfLoc(nameof(HasNature2), true, DisplayProp = nameof(LibNature2))]
        public ElementVentil SelectedElemVentil2 { get => _selectedElemVentil2; set => SetProperty(ref _selectedElemVentil2, value); }

        [RequiredIfLoc(nameof(HasNature3), true, DisplayProp = nameof(LibNature3))]
        public ElementVentil SelectedElemVentil3 { get => _selectedElemVentil3; set => SetProperty(ref _selectedElemVentil3, value); }


        [StringLengthLoc(25)]
        [Display(Name = "SerialNo")]
        public string NumSerie { get => _numSerie; set => SetProperty(ref _numSerie, value); }

        [StringLengthLoc(25)]
        [Display(Name = "LotNo")]
        public string NumLot { get => _numLot; set => SetProperty(ref _numLot, value); }

        #endregion

        #region Affichage

        /// <summary>
        /// True once a group is chosen or a serial or lot number is typed; see SetHasLot.
        /// </summary>
        public bool HasLot { get => _hasLot; private set => SetProperty(ref _hasLot, value); }
        public bool HasGroupe { get => _hasGroupe; private set => SetProperty(ref _hasGroupe, value); }
        public bool HasNature1 { get => _hasNature1; private set => SetProperty(ref _hasNature1, value); }
        public bool HasNature2 { get => _hasNature2; private set => SetProperty(ref _hasNature2, value); }
        public bool HasNature3 { get => _hasNature3; private set => SetProperty(ref _hasNature3, value); }

        public string LibNature1 { get => _libNature1; private set => SetProperty(ref _libNature1, value); }
        public string LibNature2 { get => _libNature2; private set => SetProperty(ref _libNature2, value); }
        public string LibNature3 { get => _libNature3; private set => SetProperty(ref _libNature3, value); }

        /// <summary>
        /// Loaded in InitializeData each time the page is navigated to.
        /// </summary>
        public IList<GroupeVentilListItem> GroupesVentils { get => _groupesVentils; private set => SetProperty(ref _groupesVentils, value); }
        public IList<ElementVentil> ElementsVentils1 { get => _elementsVentils1; private set => SetProperty(ref _elementsVentils1, value); }
        public IList<ElementVentil> ElementsVentils2 { get => _elementsVentils2; private set => SetProperty(ref _elementsVentils2, value); }
        public IList<ElementVentil> ElementsVentils3 { get => _elementsVentils3; private set => SetProperty(ref _elementsVentils3, value); }

        #endregion

        #endregion

        #region Constructor

        public CreateArticleViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IProxy proxy, IMapper mapper)
            : base(navigationService, pageDialogService)
        {
            // An explicit cast, so an IProxy that does not derive from ProxyBase throws
            // InvalidCastException here.
            _proxy = (ProxyBase) proxy;
            _mapper = mapper;
        }

        #endregion

        #region Commands

        #region ClearGroupeVentilCommand

        private ICommand _clearGroupeVentilCommand;
        /// <summary>
        /// Created on first access and reused afterwards; the same pattern is used for SaveCommand.
        /// </summary>
        public ICommand ClearGroupeVentilCommand => _clearGroupeVentilCommand ??= new DelegateCommand(ExecuteClearGroupeVentilCommand);

        private void ExecuteClearGroupeVentilCommand()
        {
            try
            {
                // Goes through the property setter, so the same group refresh as a picker change
                // runs, with a null group.
                SelectedGroupeVentil = null;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }

        #endregion

        #region SaveCommand

        private ICommand _saveCommand;
        public ICommand SaveCommand => _saveCommand ??= new DelegateCommand(ExecuteSaveCommand);

        private async void ExecuteSaveCommand()
        {
            // Re-entry guard: while a save is awaiting the server, further taps return here.
            if (!CanNavigate)
                return;
            CanNavigate = false;

            // Clears the previous outcome so a stale error is not shown during this attempt.
            Message = null;
            try
            {
                // Validations de surface
                ValidateModel();
                // On errors the save stops and CanNavigate is reset so the user can correct and
                // retry.
                if (HasErrors)
                {
                    Message = Validation.Err_FieldsOnError;
                    CanNavigate = true;
                    return;
                }
                // The mapping profile decides which view model properties feed ArticleCreateShort;
                // the ventilation codes and serial/lot read back below come from this mapped
                // object.
                var artCreate = _mapper.Map<ArticleCreateShort>(this);
                // Validations métiers
                var articleListItem = await _proxy.CreateArticleAsync(artCreate);
                // Combines the server's id and reference with the ventilation and serial/lot sent
                // in the request.
                var artLot = new ArtIdRefVentilLot
                {
                    IdArticle = articleListItem.Id,
                    RefArticle = articleListItem.RefArticle,
                    CodeVentil1 = artCreate.CodeVentil1,
                    CodeVentil2 = artCreate.CodeVentil2,
                    CodeVentil3 = artCreate.CodeVentil3,
                    NumSerie = artCreate.NumSerie,
                    NumLot = artCreate.NumLot
                };
                // "Source" tells the previous page which screen it is returning from; "ArticleLot"
                // carries the result.
                var navigationParams = new NavigationParameters
                {
                    {"Source", ViewNames.CreateArticle},
                    {"ArticleLot", artLot}
                };
                // On success CanNavigate stays false, since the page is being left.
                await NavigationService.GoBackAsync(navigationParams);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
                CanNavigate = true;
            }
        }
        #endregion

        #endregion

        #region Navigation

        /// <summary>
        /// An async void override, so every await is inside the try/catch, and failures only appear
        /// in Message.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                Message = null;
                // The using block disposes the RunningCursor when loading ends, even if it throws.
                using (new RunningCursor(this))
                {
                    // Setting CodeBar also runs OnPropertyChanged, which clears main errors.
                    CodeBar = parameters.GetValue<string>("CodeBar");
                    // An empty bar code gives the plain title; otherwise the code is formatted in,
                    // e.g. "123" goes into the CreateArticleFor template.
                    Title = string.IsNullOrEmpty(CodeBar) ? Resources.CreateArticle : string.Format(Resources.CreateArticleFor, CodeBar);
                    await InitializeData();
                }
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Any edit to a user input clears the form-level error and message. Serial and lot edits
        /// also recompute HasLot: with no group, typing "A" in NumSerie sets HasLot to true, and
        /// clearing it again sets it back to false.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(RefArtFou):
                case nameof(RefArtFab):
                case nameof(Libelle):
                case nameof(CodeBar):
                case nameof(SelectedElemVentil1):
                case nameof(SelectedElemVentil2):
                case nameof(SelectedElemVentil3):
                    ClearMainErrors();
                    break;
                case nameof(NumSerie):
                case nameof(NumLot):
                    SetHasLot();
                    ClearMainErrors();
                    break;
            }

        }

        #endregion

        #region Private

        /// <summary>
        /// Cross-field rule only: at least one of the four identifying fields must be filled. For
        /// example, with just Libelle = "Vis" the list stays empty and ClearModelErrors runs.
        /// </summary>
        private void ValidateModel()
        {
            IList<string> errors = new List<string>();

            // Une des 4 infos obligatoires
            if (string.IsNullOrEmpty(RefArtFou)
                && string.IsNullOrEmpty(RefArtFab)
                && string.IsNullOrEmpty(Libelle)
                && string.IsNullOrEmpty(CodeBar))
            {
                errors.Add(Resources.ErrOneFieldIsRequired);
            }

            // Either replaces the model-level errors or removes them, so a previous failure never
            // lingers after a passing check.
            if (errors.Count > 0)
                SetModelErrors(errors);
            else
                ClearModelErrors();
        }
        
        private void ClearMainErrors()
        {
            ClearModelErrors();
            Message = null;
        }
        
        /// <summary>
        /// Replaces the group list on each call.
        /// </summary>
        private async Task InitializeData()
        {
            GroupesVentils = await _proxy.GetGroupesVentilsAsync();
        }

        /// <summary>
        /// Refreshes every group-dependent property from the group's details; a null group passes a
        /// null id to the proxy.
        /// </summary>
        private async Task GroupeVentilChangedAsync(GroupeVentilListItem groupeVentil)
        {
            var groupeVentilDto = await _proxy.GetGroupeVentilAsync(groupeVentil?.Id, true);
            // Compares against the current selection after the await, so an older, slower response
            // cannot overwrite a newer choice.
            if (groupeVentil != SelectedGroupeVentil) return;   // Réponse d'un choix précédent

            // A null result turns all three natures off and leaves their labels and element lists
            // null.
            HasGroupe = groupeVentilDto != null;
            HasNature1 = groupeVentilDto?.HasVentil1 == true;
            HasNature2 = groupeVentilDto?.HasVentil2 == true;
            HasNature3 = groupeVentilDto?.HasVentil3 == true;

            LibNature1 = groupeVentilDto?.NatureVentil1?.Libelle;
            LibNature2 = groupeVentilDto?.NatureVentil2?.Libelle;
            LibNature3 = groupeVentilDto?.NatureVentil3?.Libelle;

            ElementsVentils1 = groupeVentilDto?.NatureVentil1?.Elements;
            ElementsVentils2 = groupeVentilDto?.NatureVentil2?.Elements;
            ElementsVentils3 = groupeVentilDto?.NatureVentil3?.Elements;

            // Runs after HasGroupe is updated, because HasLot depends on it.
            SetHasLot();

            // The required rules on the three pickers depend on the HasNature flags that just
            // changed, so their old errors are dropped. Raising the Errors notification makes
            // bindings show the change.
            Errors.Errors.Remove(nameof(SelectedElemVentil1));
            Errors.Errors.Remove(nameof(SelectedElemVentil2));
            Errors.Errors.Remove(nameof(SelectedElemVentil3));
            RaisePropertyChanged(nameof(Errors));

            ClearMainErrors();
        }

        private void SetHasLot()
        {
            // Example: HasGroupe false, NumSerie null, NumLot "L1" gives true; all empty with no
            // group gives false.
            HasLot = HasGroupe || !string.IsNullOrEmpty(NumSerie) || !string.IsNullOrEmpty(NumLot);
            IsCodeBarLot = HasLot;
        }

        #endregion
    }
}
