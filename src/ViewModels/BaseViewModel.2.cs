/*
 * Base view model for the wizard pages. It supplies replaceable Next, Back and Close commands for
 * bindings and raises PropertyChanged with the caller's member name. It also validates a single
 * property against its data annotations, keeping only the first error message in the inherited
 * _modelErrors and raising OnErrorsChanged.
 */
namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using torneTec.SetupGen.MasterSetup.Commands;
    using torneTec.SetupGen.MasterSetup.Helper.Validation;

    public class BaseViewModel : ValidationBase
    {
        /// <summary>
        /// Stays null until a binding subscribes, which is why OnPropertyChanged checks it first.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        #region Definition of commands

        private ICommand _nextCommand = new NextButtonCommand();
        private ICommand _backCommand = new BackButtonCommand();
        /// <summary>
        /// Each view model instance gets its own command objects; the public setters below let a
        /// derived model swap them out.
        /// </summary>
        private ICommand _closeCommand = new CloseButtonCommand(false, false);

        public ICommand __NextCommand
        {
            get { return this._nextCommand; }
            set { this._nextCommand = value; }
        }

        public ICommand __BackCommand
        {
            get { return this._backCommand; }
            set { this._backCommand = value; }
        }

        public ICommand __CloseCommand
        {
            get { return this._closeCommand; }
            set { this._closeCommand = value; }
        }

        #endregion Definition of commands


        /// <summary>
        /// [CallerMemberName] fills in the name of the calling property setter, so setters can call
        /// this without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Earlier errors for the property are removed first, so a valid value clears them.
        /// Attributes are read from the member propertyName on instance, which defaults to this.
        /// Example: a [Required] property given "" fails, stores its first message and returns
        /// false.
        /// </summary>
        protected bool Validate(string value, object instance = null, [CallerMemberName] string propertyName = "")
        {
            List<ValidationResult> items;

            _modelErrors.TryRemove(propertyName, out items);
            var results = new List<ValidationResult>();
            bool isValid = true;
            if (instance == null)
                instance = this;
            var context = new ValidationContext(instance) { MemberName = propertyName };
            // Run validation
            if (!Validator.TryValidateProperty(value, context, results))
            {
                if (results.Count > 0)
                {
                    // The add and update branches build the same one-entry list, so any existing
                    // entry is replaced rather than appended to.
                    _modelErrors.AddOrUpdate(propertyName,
                        new List<ValidationResult>()
                        {
                            new ValidationResult(results[0].ErrorMessage)
                        },
                        (key, existingVal) =>
                        {
                            return new List<ValidationResult>()
                            {
                                new ValidationResult(results[0].ErrorMessage)
                            };
                        });
                    this.OnErrorsChanged(propertyName);
                    isValid = false;
                }
            }

            return isValid;
        }
    }
}
