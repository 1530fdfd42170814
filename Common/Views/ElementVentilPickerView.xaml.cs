/*
 * Shows up to three ventilation fields for an ElementVentilPickerViewModel set as the binding
 * context. When the context changes, or one of its Nature properties changes, Refresh rebuilds the
 * three natures and their lists of element codes. It then raises a change for every bound member.
 * A field shows a picker when its nature has elements, a text entry when its nature has none, and
 * nothing when the nature is null. The scan command reads one barcode into the chosen ventilation
 * code.
 */
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Scanning;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class ElementVentilPickerView : ContentView
    {
        /// <summary>
        /// Visibilité d'un bloc (Value)
        /// </summary>
        public class Visibility
        {
            public bool Value { get; set; }
        }

        private ElementVentilPickerViewModel _viewModel;
        /// <summary>
        /// Indexes 0 to 2 hold natures 1 to 3; Refresh replaces the whole array.
        /// </summary>
        private NatureVentil[] _natures = new NatureVentil[3];
        private IList<string>[] _lists = new IList<string>[3];
        private ICommand _scanVentilCommand;

        public ElementVentilPickerView()
        {
            InitializeComponent();
        }

        #region Membres liés par la vue (ventilations 1 à 3)

        public IVentilLot IVentilLot => _viewModel;

        public string Ventil1Label => _natures[0]?.Libelle;
        public string Ventil2Label => _natures[1]?.Libelle;
        public string Ventil3Label => _natures[2]?.Libelle;
        public string Ventil1Placeholder => _natures[0]?.Libelle;
        public string Ventil2Placeholder => _natures[1]?.Libelle;
        public string Ventil3Placeholder => _natures[2]?.Libelle;
        public IList<string> Ventil1List => _lists[0];
        public IList<string> Ventil2List => _lists[1];
        public IList<string> Ventil3List => _lists[2];
        /// <summary>
        /// True only for a non-null list with at least one code; a null list compares as false.
        /// </summary>
        public bool IsLovVentil1 => _lists[0]?.Count > 0;
        public bool IsLovVentil2 => _lists[1]?.Count > 0;
        public bool IsLovVentil3 => _lists[2]?.Count > 0;

        // Saisie numérique imposée : non gérée par les natures de GalreVik
        public bool V1NumImposeVisibility => false;
        public bool V2NumImposeVisibility => false;
        public bool V3NumImposeVisibility => false;
        public bool V1CaraVisibility => _natures[0] != null;
        public bool V2CaraVisibility => _natures[1] != null;
        public bool V3CaraVisibility => _natures[2] != null;
        /// <summary>
        /// Visibility is exposed as an object with Value rather than a bool, and each getter
        /// returns a new instance.
        /// </summary>
        public Visibility V1ComboVisibility => new Visibility { Value = IsLovVentil1 };
        public Visibility V2ComboVisibility => new Visibility { Value = IsLovVentil2 };
        public Visibility V3ComboVisibility => new Visibility { Value = IsLovVentil3 };
        public Visibility V1EntryVisibility => new Visibility { Value = V1CaraVisibility && !IsLovVentil1 };
        public Visibility V2EntryVisibility => new Visibility { Value = V2CaraVisibility && !IsLovVentil2 };
        public Visibility V3EntryVisibility => new Visibility { Value = V3CaraVisibility && !IsLovVentil3 };
        public Visibility V1ExtVisibility => new Visibility { Value = false };
        public Visibility V2ExtVisibility => new Visibility { Value = false };
        public Visibility V3ExtVisibility => new Visibility { Value = false };

        /// <summary>
        /// Lit la ventilation (1, 2 ou 3) au scanner
        /// </summary>
        public ICommand ScanVentilCommand => _scanVentilCommand ??= new DelegateCommand<string>(ExecuteScanVentilCommand);

        #endregion

        #region Méthodes

        private void ExecuteScanVentilCommand(string ventil)
        {
            var scanner = DependencyService.Get<IScannerService>();
            if (scanner == null || _viewModel == null) return;

            void OnScanned(object sender, StatusEventArgs e)
            {
                // The handler removes itself first, so only the next scan is consumed.
                scanner.OnScanDataCollected -= OnScanned;
                // The parameter must be "1", "2" or "3" to name CodeVentil1 to CodeVentil3 on
                // IVentilation; for any other value GetProperty returns null and SetValue throws.
                // The value goes to _viewModel as it is when the scan arrives.
                typeof(IVentilation).GetProperty("CodeVentil" + ventil).SetValue(_viewModel, e.BarCodeData);
            }
            scanner.OnScanDataCollected += OnScanned;
            scanner.Read();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching from the previous view model keeps its changes from refreshing this view.
            // Refresh runs even when the new context is not the expected type, which hides all
            // fields.
            if (_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel = BindingContext as ElementVentilPickerViewModel;
            if (_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Refresh();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof(Nature1) without its trailing 1 is "Nature", so any property whose name
            // starts with it, such as Nature2 or Nature3, triggers a refresh.
            if (e.PropertyName.StartsWith(nameof(ElementVentilPickerViewModel.Nature1).TrimEnd('1')))
                Refresh();
        }

        // Natures et listes des éléments depuis le view-model
        private void Refresh()
        {
            _natures = new[] { _viewModel?.Nature1, _viewModel?.Nature2, _viewModel?.Nature3 };
            // A nature without elements gives a null list, so that field uses the text entry.
            _lists = _natures.Select(n => (IList<string>)n?.Elements?.Select(e => e.Code).ToList()).ToArray();
            // The bound members are computed getters with no change events of their own, so this
            // notification is what makes the view read them again.
            OnPropertyChanged(string.Empty); // tous les membres liés
        }

        #endregion
    }
}
