using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace torneTec.SetupGen.MasterSetup.Commands.Base
{
    /// <summary>
    /// Represents base Command
    /// </summary>
    public class BaseCommand
    {
        /// <inheritdoc/>
        public bool CanExecute(object parameter)
        {
            // A bool parameter is stored as the Executable flag, but CanExecute always returns
            // true.
            if (parameter is bool canExecute)
            {
                this.executable = canExecute;
            }

            return true;
        }

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;


        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = this.CanExecuteChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets whether command is executable
        /// </summary>
        protected bool Executable
        {
            get
            {
                return this.executable;
            }
        }

        /// <summary>
        /// This stays true until a bool parameter reaches CanExecute.
        /// </summary>
        private bool executable = true;
    }
}
