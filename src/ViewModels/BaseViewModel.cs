/*
 * Supplies default next, back and close commands, raises property change notifications, and checks
 * a single property value against its data annotations. Failures are recorded in the inherited
 * error store and announced through OnErrorsChanged. Derived view models call OnPropertyChanged
 * and Validate from their setters, where CallerMemberName fills in the property name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Helper.Validation;


namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    public class BaseViewModel: ValidationBase, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        private ICommand _nextCommand = new NextButtonCommand();

        public ICommand __NextCommand
        {
            get { return _nextCommand; }
            set { _nextCommand = value; }
        }

        private ICommand _backCommand = new BackButtonCommand();

        public ICommand __BackCommand
        {
            get { return _backCommand; }
            set { _backCommand = value; }
        }

        private ICommand _closeCommand = new CloseButtonCommand(false, false);

        public ICommand __CloseCommand
        {
            get { return _closeCommand; }
            set { _closeCommand = value; }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool Validate(string value, object instance = null, [CallerMemberName] string propertyName = "")
        {
            // Removing the previous entry first means a value that now passes leaves no stale
            // error for this property.
            _modelErrors.TryRemove(propertyName, out _);
            var results = new List<ValidationResult>();
            bool isValid = true;

            if (instance == null)
            {
                // Without an instance, the annotations are read from the property of that name on
                // this view model.
                instance = this;
            }

            var context = new ValidationContext(instance) { MemberName = propertyName };


            // For example, an empty string on a Required property fails here and adds its message
            // to results.
            if (!Validator.TryValidateProperty(value, context, results))
            {
                if (results.Count > 0)
                {
                    // Only the first message is stored, and any existing list for the key is
                    // replaced, so each property holds at most one error.
                    _modelErrors.AddOrUpdate(propertyName, new List<ValidationResult>(){
                    new ValidationResult(results[0].ErrorMessage)
                    }, (key, existingVal) => new List<ValidationResult>(){
                    new ValidationResult(results[0].ErrorMessage)
                    });
                    base.OnErrorsChanged(propertyName);
                    isValid = false;
                }

            }

            return isValid;

        }
    }
}
