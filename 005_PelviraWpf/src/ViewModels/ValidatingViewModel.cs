using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// View model of a dialog that validates its properties: rules are added per property, the
    /// view reads their messages through IDataErrorInfo, and McWindow pushes the view's own
    /// error state into ViewHasValidationErrors.
    /// </summary>
    public abstract class ValidatingViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, List<Func<string>>> _rules = new Dictionary<string, List<Func<string>>>();
        private bool _viewHasValidationErrors;

        public bool ViewHasValidationErrors
        {
            get { return _viewHasValidationErrors; }
            set
            {
                if (_viewHasValidationErrors == value)
                    return;
                _viewHasValidationErrors = value;
                NotifyPropertyChanged(nameof(ViewHasValidationErrors));
            }
        }

        /// <summary>
        /// Whether the dialog's data may be applied: no rule of the view model is broken and the
        /// view shows no validation error.
        /// </summary>
        public bool DataIsValid
        {
            get { return !ViewHasValidationErrors && Error == null; }
        }

        /// <summary>
        /// The message of the first broken rule of the property, or null.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                List<Func<string>> rules;
                if (propertyName == null || !_rules.TryGetValue(propertyName, out rules))
                    return null;
                return rules.Select(rule => rule()).FirstOrDefault(message => !string.IsNullOrEmpty(message));
            }
        }

        /// <summary>
        /// The messages of all broken rules, one a line; null when every rule holds.
        /// </summary>
        public string Error
        {
            get
            {
                string[] messages = _rules.Keys.Select(name => this[name]).Where(message => message != null).ToArray();
                return messages.Length == 0 ? null : string.Join(Environment.NewLine, messages);
            }
        }

        /// <summary>
        /// A rule of the property: validate returns the error message, or null when it holds.
        /// </summary>
        protected void AddPropertyValidationRule<T>(Expression<Func<T>> property, Func<string> validate)
        {
            string name = NameOf(property);
            List<Func<string>> rules;
            if (!_rules.TryGetValue(name, out rules))
                _rules[name] = rules = new List<Func<string>>();
            rules.Add(validate);
        }

        /// <summary>
        /// A rule of the property that gives message while isInvalid returns true.
        /// </summary>
        protected void AddPropertyValidationRule<T>(Expression<Func<T>> property, Func<bool> isInvalid, string message)
        {
            AddPropertyValidationRule(property, () => isInvalid() ? message : null);
        }

        /// <summary>
        /// Makes the view read every validated property again.
        /// </summary>
        protected void ValidateAllProperties()
        {
            foreach (string name in _rules.Keys.ToArray())
                NotifyPropertyChanged(name);
        }
    }
}
