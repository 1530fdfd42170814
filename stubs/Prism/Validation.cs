// Stand-in for Prism validation: ValidatableBindableBase validates each property set through
// SetProperty against its DataAnnotations attributes and keeps the messages per property.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using Prism.Mvvm;

namespace Prism.Validation
{
    public interface IValidatableBindableBase : INotifyPropertyChanged
    {
        bool HasErrors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    }

    /// <summary>The error messages of an entity, per property name.</summary>
    public class BindableValidator
    {
        static readonly ReadOnlyCollection<string> None = new ReadOnlyCollection<string>(new List<string>());
        readonly object _entity;

        public BindableValidator(object entity) => _entity = entity;

        public IDictionary<string, ReadOnlyCollection<string>> Errors { get; } = new Dictionary<string, ReadOnlyCollection<string>>();

        public ReadOnlyCollection<string> this[string propertyName]
            => propertyName != null && Errors.TryGetValue(propertyName, out var errors) ? errors : None;

        public bool HasErrors => Errors.Values.Any(e => e.Count > 0);

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool ValidateProperty(string propertyName)
        {
            var property = _entity.GetType().GetProperty(propertyName);
            if (property == null || !property.GetCustomAttributes(typeof(ValidationAttribute), true).Any()) return true;

            var results = new List<ValidationResult>();
            Validator.TryValidateProperty(property.GetValue(_entity), new ValidationContext(_entity) { MemberName = propertyName }, results);
            var messages = results.Select(r => r.ErrorMessage).ToList();

            var had = Errors.TryGetValue(propertyName, out var old) && old.Count > 0;
            if (messages.Count > 0) Errors[propertyName] = new ReadOnlyCollection<string>(messages);
            else Errors.Remove(propertyName);
            if (had || messages.Count > 0)
                ErrorsChanged?.Invoke(_entity, new DataErrorsChangedEventArgs(propertyName));
            return messages.Count == 0;
        }
    }

    public class ValidatableBindableBase : BindableBase, IValidatableBindableBase
    {
        public ValidatableBindableBase()
        {
            Errors = new BindableValidator(this);
            Errors.ErrorsChanged += (s, e) => ErrorsChanged?.Invoke(this, e);
        }

        public BindableValidator Errors { get; }

        public bool HasErrors => Errors.HasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var changed = base.SetProperty(ref storage, value, propertyName);
            if (changed && !string.IsNullOrEmpty(propertyName))
                Errors.ValidateProperty(propertyName);
            return changed;
        }
    }
}
