using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace torneTec.SetupGen.MasterSetup.Helper.Validation
{
    /// <summary>
    /// Validation errors per property name, in the shape of INotifyDataErrorInfo (a view model
    /// that binds them declares the interface).
    /// </summary>
    public class ValidationBase
    {
        protected readonly ConcurrentDictionary<string, List<ValidationResult>> _modelErrors =
            new ConcurrentDictionary<string, List<ValidationResult>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return _modelErrors.Values.Any(errors => errors != null && errors.Count > 0); }
        }

        /// <summary>
        /// The List&lt;ValidationResult&gt; of the property, or null when it has none.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<ValidationResult> errors;
            return _modelErrors.TryGetValue(propertyName ?? string.Empty, out errors) ? errors : null;
        }

        protected void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
