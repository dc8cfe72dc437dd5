using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Pages;
using System;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Button command for the navigation to the previous page.
    /// </summary>
    public class BackButtonCommand : BaseCommand, ICommand
    {
        #region Members

        private readonly object lockHandle = new object();

        #endregion Members

        #region Methods

        /// <summary>
        /// Determines if teh command can execute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public new bool CanExecute(object parameter)
        {
            // Declared with new but still reached through ICommand, because the class re-lists
            // ICommand and this public method then implements it. Back is refused once the
            // installation has started.
            return base.CanExecute(parameter) && !DialogConnector.Obj.InstallationStarted;
        }


        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">The parameter does not 
        /// contain an 'ExecuteMode' (used for the 'back to install page' command).</param>
        public void Execute(object parameter)
        {
            lock (lockHandle)
            {
                if (!Executable)
                    return;
                Logger.Instance.LogTraceMessage("User pressed 'Back' button.");

                if (parameter != null)
                {
                    try
                    {
                        // Enum.Parse accepts a member name or number. An unknown value throws and
                        // is only logged, and navigation still goes back.
                        DialogConfiguration.DialogConnector.Obj.RunMode =
                            (Core.Enums.InstallStateEnum)Enum.Parse(typeof(Core.Enums.InstallStateEnum), parameter.ToString());
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogWarningMessage(ex.Message);
                    }
                }
                PageBase.GotoPreviousUri();

                CanExecute(false);
            }
        }
        #endregion Methods
    }
}
