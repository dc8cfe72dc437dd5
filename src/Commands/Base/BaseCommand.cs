/*
 * Keeps a flag that CanExecute updates from any bool parameter and subclasses read through
 * Executable, and offers helpers that raise CanExecuteChanged and PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace torneTec.SetupGen.MasterSetup.Commands.Base
{
    /// <summary>
    /// Base class for commands, with some basic fuctionalites.
    /// </summary>
    public class BaseCommand
    {
        /// <summary>
        /// Starts true, so Executable stays true until CanExecute receives a bool.
        /// </summary>
        private bool executable = true;

        protected bool Executable
        {
            get
            {
                return this.executable;
            }
        }

        public bool CanExecute(object parameter)
        {
            // Other parameters, null included, leave the flag as it is; CanExecute(false) sets it
            // to false yet still returns true.
            if (parameter is bool)
                this.executable = (bool)parameter;

            // Always true; the stored state is read only through Executable.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        protected virtual void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from a property setter without arguments, the compiler supplies that property's
        /// name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
