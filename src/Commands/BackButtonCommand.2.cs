using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.Logging;
using System;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
  /// <summary>
  /// Class used to handle the click action of previous wizard page
  /// </summary>
  public class BackButtonCommand : BaseCommand, ICommand
  {
    public bool CanExecute(object parameter)
    {
      // Back is unavailable once installation has started, whatever the base class allows.
      return (base.CanExecute(parameter))
             && (DialogConnector.Obj.InstallationStarted == false);
    }

    /// <summary>
    /// Called, when user wants to navigate back
    /// </summary>
    public void Execute(object parameter)
    {
      // The lock serialises concurrent executions, so two quick clicks cannot both change RunMode
      // and navigate.
      lock (_lock)
      {
        if (Executable == false)
        {
          return;
        }

        Logger.Instance.LogTraceMessage("User pressed 'Back' button.");

        //track actions
        if (parameter != null)
        {
          // The parameter must match an InstallStateEnum name exactly; any other text makes
          // Enum.Parse throw. A null parameter leaves RunMode unchanged.
          DialogConnector.Obj.RunMode = (InstallStateEnum)Enum.Parse(typeof(InstallStateEnum), parameter.ToString());
        }

        PageBase.GotoPreviousUri();
        // Runs after navigation so availability reflects the new page; the result is discarded.
        CanExecute(false);
      }
    }

    private readonly Object _lock = new Object();
  }
}
