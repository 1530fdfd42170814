/*
 * Prism validatable base that also handles model-level errors, stored under the pseudo-property
 * key "Model". Every change to the errors dictionary is followed by a PropertyChanged for Errors,
 * so bindings on Errors update. The constructor sets this up for validator-raised changes, and the
 * methods here do it explicitly.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLRELIO.Sys.Validation
{
    public class MyValidatableBindableBase : Prism.Validation.ValidatableBindableBase
    {
        public MyValidatableBindableBase() {
            this.Errors.ErrorsChanged += Errors_ErrorsChanged;
        }

        public const string ModelKey = "Model";

        private void Errors_ErrorsChanged(object sender, DataErrorsChangedEventArgs e) {
            RaisePropertyChanged(nameof(this.Errors));
        }

        public void ClearModelErrors() {
            ClearPropertyErrors(ModelKey);
        }

        public void SetModelErrors(IList<string> propertyErrors) {
            SetPropertyErrors(ModelKey, propertyErrors);
        }

        public void ClearPropertyErrors(string propertyName) {
            // Notifies only when an entry existed, so clearing a missing key raises nothing.
            if (this.Errors.Errors.ContainsKey(propertyName)) {
                this.Errors.Errors.Remove(propertyName);
                RaisePropertyChanged(nameof(this.Errors));
            }
        }

        public void SetPropertyErrors(string propertyName, IList<string> propertyErrors) {
            // Removing the key first lets Add replace an existing entry instead of throwing on a
            // duplicate key. The ReadOnlyCollection wraps the caller's list rather than copying
            // it.
            this.Errors.Errors.Remove(propertyName);
            this.Errors.Errors.Add(propertyName, new System.Collections.ObjectModel.ReadOnlyCollection<string>(propertyErrors));
            RaisePropertyChanged(nameof(this.Errors));
        }
    }
}
