/*
 * Dialog for choosing the serial number (or DLC) and lot of an article. On opening it reads an
 * EditSerialLotParameters from "EditParameters", sets the required flags and GererDLC, pre-fills
 * the fields, and loads two lists of existing serial/lot quantities through the proxy: one without
 * a StockCasier and one limited to the given StockCasier. ShowAll switches Items between the two
 * cached lists, and tapping an item copies its values into the fields. OK closes the dialog with a
 * SerialLot, and Close closes it with no parameters.
 */
using System.Windows.Input;
using Prism.Services.Dialogs;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;
using SOLRELIO.Sys.Validation;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Services;
using Validation = SOLRELIO.GalreVik.Mobile.Common.Properties.Validation;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    /// <summary>
    /// Passed under "EditParameters". Options is read without a null check when the dialog opens,
    /// while SerialLot may be null.
    /// </summary>
    internal class EditSerialLotParameters
    {
        public Guid IdArticle { get; set; }
        public IVentilation Ventilation { get; set; }
        public ISerialLot SerialLot { get; set; }
        public IStockCasier StockCasier { get; set; }
        public Controllers.SerialLotOptions Options { get; set; }
    }

    /// <summary>
    /// Dialog state for editing serial/lot data; in DLC mode the Dlc field takes the place of
    /// NumSerie everywhere.
    /// </summary>
    public class EditSerialLotViewModel : MyValidatableBindableBase, IDialogAware
    {
        #region Fields

        private string _title;
        private bool _numSerieRequis;
        private bool _numLotRequis;
        private bool _gererDLC;
        private string _message;

        private string _numSerie;
        private string _dlc;
        private string _numLot;

        private string _serialsLotsListTitle;
        private bool _showAll;
        private IList<SerialLotQu> _items;
        private bool _hasItems;
        private bool _hasMoreItems;
        private readonly ProxyBase _proxy;

        #endregion

        #region Properties

        public string Title { get => _title; private set => SetProperty(ref _title, value); }
        public bool NumSerieRequis { get => _numSerieRequis; private set => SetProperty(ref _numSerieRequis, value); }
        public bool NumLotRequis { get => _numLotRequis; private set => SetProperty(ref _numLotRequis, value); }
        public bool GererDLC { get => _gererDLC; private set => SetProperty(ref _gererDLC, value); }

        public string Message { get => _message; private set => SetProperty(ref _message, value); }
        [StringLengthLoc(25)]
        [Display(Name = "SerialNo")]
        public string NumSerie { get => _numSerie; set => SetProperty(ref _numSerie, value); }
        /// <summary>
        /// Required only when GererDLC is on; the [Dlc] attribute checks its format.
        /// </summary>
        [Dlc]
        [RequiredIfLoc(nameof(GererDLC), true)]
        [Display(Name = nameof(Resources.DlcTemplated), ResourceType = typeof(Resources))]
        public string Dlc { get => _dlc; set => SetProperty(ref _dlc, value); }
        [StringLengthLoc(25)]
        [Display(Name = "LotNo", ResourceType = typeof(Resources))]
        public string NumLot { get => _numLot; set => SetProperty(ref _numLot, value); }
        public string SerialsLotsListTitle { get => _serialsLotsListTitle; private set => SetProperty(ref _serialsLotsListTitle, value); }
        /// <summary>
        /// Toggling this swaps Items between the cached lists in OnPropertyChanged, with no new
        /// server call.
        /// </summary>
        public bool ShowAll { get => _showAll; set => SetProperty(ref _showAll, value); }
        public IList<SerialLotQu> Items { get => _items; private set => SetProperty(ref _items, value); }
        /// <summary>
        /// Both flags are computed from the unscoped list, not from the one shown first.
        /// </summary>
        public bool HasItems { get => _hasItems; private set => SetProperty(ref _hasItems, value); }
        public bool HasMoreItems { get => _hasMoreItems; private set => SetProperty(ref _hasMoreItems, value); }

        #endregion

        #region Constructors

        public EditSerialLotViewModel(IProxy proxy)
        {
            // An explicit cast, so an IProxy that does not derive from ProxyBase fails here with
            // InvalidCastException.
            _proxy = (ProxyBase)proxy;
        }

        #endregion

        #region IDialogAware members

        /// <summary>
        /// Raising it closes the dialog: null from Close, a "SerialLot" parameter from OK.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        #region CloseCommand

        private ICommand _closeCommand;
        public ICommand CloseCommand => _closeCommand ??= new DelegateCommand(() =>
        {
            RequestClose?.Invoke(null);
        });

        public bool CanCloseDialog()
        {
            // The dialog can only close once something has subscribed to RequestClose.
            return RequestClose != null;
        }
        public void OnDialogClosed()
        {
        }

        #endregion

        #region OKCommand

        private ICommand _okCommand;
        /// <summary>
        /// ObservesProperty re-queries CanExecuteOkCommand whenever NumSerie or NumLot changes;
        /// that method returns true, so OK stays enabled.
        /// </summary>
        public ICommand OkCommand => _okCommand ??= new DelegateCommand(ExecuteOkCommand, CanExecuteOkCommand)
            .ObservesProperty(() => NumSerie)
            .ObservesProperty(() => NumLot);

        private bool CanExecuteOkCommand()
        {
            return true;
        }
        private void ExecuteOkCommand()
        {
            try
            {
                ValidateModel();
                // On errors the message is shown and the dialog stays open.
                if (HasErrors)
                {
                    Message = Validation.Err_FieldsOnError;
                    return;
                }

                // In DLC mode the DLC text is sent in NumSerie. For example, GererDLC off,
                // NumSerie "S1", NumLot "L1" gives SerialLot{S1, L1}.
                var serialLot = new SerialLot { NumSerie = GererDLC ? Dlc : NumSerie, NumLot = NumLot };
                var parameters = new DialogParameters { { "SerialLot", serialLot } };

                RequestClose?.Invoke(parameters);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }

        #endregion

        #region ItemTappedCommand

        private ICommand _itemTappedCommand;
        public ICommand ItemTappedCommand =>
            _itemTappedCommand ??= new DelegateCommand<SerialLotQu>(ExecuteItemTapped);

        private void ExecuteItemTapped(SerialLotQu tappedItem)
        {
            // The values are copied into the field the mode uses, mirroring how OK reads them
            // back.
            if (GererDLC)
                Dlc = tappedItem.NumSerie; // avec les dlc, ils sont uniquement dans la propriété NumSerie, il n'y a pas de propriété DLC
            else
                NumSerie = tappedItem.NumSerie;
            NumLot = tappedItem.NumLot;
            // A change to Dlc does not clear errors in OnPropertyChanged, so the clear is done
            // here for every tap.
            ClearMainErrors();
        }
        #endregion
        #endregion

        #region INavigationAware
        /// <summary>
        /// A missing "EditParameters" throws and is caught below, so the dialog opens showing only
        /// the message.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                if (!parameters.ContainsKey("EditParameters"))
                    throw new InvalidOperationException("EditParameters expected on OnNavigateTo.");

                Title = Resources.Traceability; 

                var editParameters = parameters.GetValue<EditSerialLotParameters>("EditParameters");
                NumSerieRequis = editParameters.Options.NumSerieRequis;
                NumLotRequis = editParameters.Options.NumLotRequis;
                GererDLC = editParameters.Options.GererDLC;

                // Pre-fills whichever field the mode uses from SerialLot.NumSerie; a null
                // SerialLot leaves the fields null.
                if (GererDLC)
                    Dlc = editParameters.SerialLot?.NumSerie;
                else
                    NumSerie = editParameters.SerialLot?.NumSerie;
                NumLot = editParameters.SerialLot?.NumLot;

                // Example: NumLotRequis true, NumSerieRequis false, GererDLC true gives
                // ExistingDlcsLots; with none of the three set the title is empty.
                SerialsLotsListTitle = NumLotRequis ? (NumSerieRequis ? Resources.ExistingSerialsLots : GererDLC ? Resources.ExistingDlcsLots : Resources.ExistingLots) : (NumSerieRequis ? Resources.ExistingSerials : GererDLC ? Resources.ExistingDlcs : string.Empty); 
                
                await GetDataAsync(editParameters);
            }
            catch (Exception ex)
            {
                Message = UserNotification.GetExceptionMessage(ex);
            }
        }
        #endregion

        #region Overrided Methods

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(NumSerie):
                case nameof(NumLot):
                    ClearMainErrors();
                    break;

                case nameof(ShowAll):
                    // Both lists are filled in GetDataAsync; before that completes this sets Items
                    // to null.
                    Items = ShowAll ? _allItems : _scopedItems;
                    break;
            }
        }


        #endregion

        #region Private

        private void ValidateModel()
        {
        }

        private void ClearMainErrors()
        {
            ClearModelErrors();
            Message = null;
        }
        #endregion

        #region controller
        /// <summary>
        /// Cached results of GetDataAsync; ShowAll picks which one is shown.
        /// </summary>
        private IList<SerialLotQu> _scopedItems;
        private IList<SerialLotQu> _allItems;

        /// <summary>
        /// The two calls run one after the other with the same article, ventilation and negatives
        /// option; the first passes null where the second passes the StockCasier.
        /// </summary>
        private async Task GetDataAsync(EditSerialLotParameters editParameters)
        {
            var list = await _proxy.GetSerialLotQuListAsync(editParameters.IdArticle, editParameters.Ventilation, null,
                withNegatives: editParameters.Options.WithVentilLotsNegatives);

            
            // A null answer becomes an empty list, so the Count checks below never dereference
            // null.
            _allItems = list ?? new List<SerialLotQu>();

            list = await _proxy.GetSerialLotQuListAsync(editParameters.IdArticle, editParameters.Ventilation, editParameters.StockCasier,
                withNegatives: editParameters.Options.WithVentilLotsNegatives);



            _scopedItems = list ?? new List<SerialLotQu>();
            

            // The dialog opens on the scoped list.
            Items = _scopedItems;
            
            HasItems = _allItems.Count > 0;
            // Example: 5 items overall and 3 in the StockCasier gives HasItems and HasMoreItems
            // both true.
            HasMoreItems = _allItems.Count > _scopedItems.Count;

            ClearMainErrors();
        }


        #endregion
    }
}
