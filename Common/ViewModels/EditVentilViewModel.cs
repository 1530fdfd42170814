/*
 * Dialog for editing an article's three ventilation codes. Opening pre-fills the codes from
 * "EditParameters", then loads the article's reference and its group's natures through the proxy
 * for the inherited pickers. OK returns the codes as a Ventilation under "Ventil".
 */
using System;
using System.ComponentModel.DataAnnotations;
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.Sys.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    /// <summary>
    /// Passed under "EditParameters"; Ventilation may be null, which leaves all three codes null.
    /// </summary>
    internal class EditVentilParameters
    {
        public Guid IdArticle { get; set; }
        public IVentilation Ventilation { get; set; }
    }

    /// <summary>
    /// Dialogue de modification des ventilations d'un article ('EditParameters' → 'Ventil')
    /// </summary>
    public class EditVentilViewModel : ElementVentilPickerViewModel
    {
        #region Fields

        private string _reference;
        private readonly ProxyBase _proxy;

        #endregion

        #region Properties

        public string Reference { get => _reference; private set => SetProperty(ref _reference, value); }

        #endregion

        #region Constructors

        public EditVentilViewModel(IProxy proxy)
        {
            _proxy = (ProxyBase)proxy;
        }

        #endregion

        #region OKCommand

        private DelegateCommand _okCommand;
        /// <summary>
        /// Reads the inherited CodeVentil properties at the moment OK is pressed.
        /// </summary>
        public DelegateCommand OkCommand => _okCommand ??= new DelegateCommand(() =>
        {
            var ventil = new Ventilation { CodeVentil1 = CodeVentil1, CodeVentil2 = CodeVentil2, CodeVentil3 = CodeVentil3 };
            Close(new DialogParameters { { "Ventil", ventil } });
        });

        #endregion

        #region IDialogAware members

        /// <summary>
        /// Async void, so any proxy failure is caught and shown in Message, leaving natures unset.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                var editParameters = parameters.GetValue<EditVentilParameters>("EditParameters");
                CodeVentil1 = editParameters.Ventilation?.CodeVentil1;
                CodeVentil2 = editParameters.Ventilation?.CodeVentil2;
                CodeVentil3 = editParameters.Ventilation?.CodeVentil3;

                Reference = (await _proxy.GetArticleByIdAsync(editParameters.IdArticle))?.RefArticle;
                // Finds the article's group, then fetches it again by id for the nature details; a
                // null group passes a null id.
                var groupe = await _proxy.GetGroupeVentilByIdArticleAsync(editParameters.IdArticle);
                groupe = await _proxy.GetGroupeVentilAsync(groupe?.Id, true);
                Nature1 = groupe?.NatureVentil1;
                Nature2 = groupe?.NatureVentil2;
                Nature3 = groupe?.NatureVentil3;
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        // Les ventilations ne sont rendues qu'au OK
        protected override void OnCodeVentil1Changed()
        {
        }

        #endregion
    }
}
