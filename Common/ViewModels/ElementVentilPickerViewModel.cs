/*
 * A Prism dialog view model that shows one list of ventilation elements and closes as soon as a
 * code matching one of them is set. OnDialogOpened takes the title and items from the dialog
 * parameters and wraps them in Nature1. Setting CodeVentil1 then looks up the element and, on a
 * match, raises RequestClose with its Id and Code. The three natures also drive IsExternalData and
 * IsNoExternalData, whose change notifications are raised whenever a nature is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    /// <summary>
    /// Dialogue de choix d'un élément de ventilation pour une nature ('Title' + 'Items' → 'Id' + 'Code').
    /// Fournit aussi à ElementVentilPickerView les natures et les codes des ventilations (voir EditVentilViewModel).
    /// </summary>
    public class ElementVentilPickerViewModel : BindableBase, IDialogAware, IVentilLot
    {
        #region Fields

        private string _title;
        private string _message;
        private string _codeVentil1;
        private string _codeVentil2;
        private string _codeVentil3;
        private NatureVentil _nature1;
        private NatureVentil _nature2;
        private NatureVentil _nature3;

        #endregion

        #region Properties

        public string Title { get => _title; protected set => SetProperty(ref _title, value); }
        public string Message { get => _message; protected set => SetProperty(ref _message, value); }

        /// <summary>
        /// Only CodeVentil1 has a change callback, because it is the code matched against the
        /// dialog's single nature.
        /// </summary>
        public string CodeVentil1 { get => _codeVentil1; set => SetProperty(ref _codeVentil1, value, OnCodeVentil1Changed); }
        public string CodeVentil2 { get => _codeVentil2; set => SetProperty(ref _codeVentil2, value); }
        public string CodeVentil3 { get => _codeVentil3; set => SetProperty(ref _codeVentil3, value); }
        public string NumSerie { get; set; }
        public string NumLot { get; set; }

        // Natures affichées (null : pas de nature), avec leurs éléments (liste vide : saisie libre)
        public NatureVentil Nature1 { get => _nature1; protected set => SetProperty(ref _nature1, value, OnNaturesChanged); }
        public NatureVentil Nature2 { get => _nature2; protected set => SetProperty(ref _nature2, value, OnNaturesChanged); }
        public NatureVentil Nature3 { get => _nature3; protected set => SetProperty(ref _nature3, value, OnNaturesChanged); }

        /// <summary>
        /// Computed, so bindings only see a new value when OnNaturesChanged raises its
        /// notification.
        /// </summary>
        public bool IsExternalData => Nature1 != null || Nature2 != null || Nature3 != null;
        public bool IsNoExternalData => !IsExternalData;

        #endregion

        #region IDialogAware members

        public event Action<IDialogParameters> RequestClose;

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// Title is set first because Nature1's label is copied from it; the method is virtual so a
        /// derived dialog can fill the natures another way.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("Title");
            Nature1 = new NatureVentil { Libelle = Title, Elements = parameters.GetValue<IList<ElementVentil>>("Items") };
        }

        /// <summary>
        /// Does nothing when no handler is attached to RequestClose.
        /// </summary>
        protected void Close(IDialogParameters parameters) => RequestClose?.Invoke(parameters);

        #endregion

        #region Private

        // Un élément choisi ferme le dialogue
        protected virtual void OnCodeVentil1Changed()
        {
            // The comparison is exact and case-sensitive. A code with no matching element, or a
            // null Nature1 or element list, leaves the dialog open.
            var element = Nature1?.Elements?.FirstOrDefault(e => e.Code == CodeVentil1);
            if (element != null)
                Close(new DialogParameters { { "Id", element.Id }, { "Code", element.Code } });
        }

        private void OnNaturesChanged()
        {
            RaisePropertyChanged(nameof(IsExternalData));
            RaisePropertyChanged(nameof(IsNoExternalData));
        }

        #endregion
    }
}
