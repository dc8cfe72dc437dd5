using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace torneTec.SetupGen.MasterSetup.Elements
{
	/// <summary>
	/// Stack panel that is exposed as a control element to UI automation.
	/// </summary>
	internal class ProgressPanel : StackPanel
	{
		/// <summary>
		/// Class for modifying accessibility behavior.
		/// </summary>
		public class ProgressPanelAutomationPeer : FrameworkElementAutomationPeer
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ProgressPanelAutomationPeer"/> class.
			/// </summary>
			/// <param name="element">Dependency object.</param>
			public ProgressPanelAutomationPeer(StackPanel element)
				: base(element)
			{
			}

			/// <summary>
			/// Allows the AutomationPeer to be set to IsControlElement = true
			/// </summary>
			/// <returns>Always true.</returns>
			protected override bool IsControlElementCore()
			{
				// Reporting true makes automation clients list this panel as a control element, so
				// accessibility tools that show only control elements still see it.
				return true;
			}
		}

		/// <summary>
		/// Provides class-specific automation peer information to support UI Automation.
		/// </summary>
		/// <returns>
		/// The class-specific <see cref="AutomationPeer"/> subclass to return.
		/// </returns>
		/// <inheritdoc />
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// Gives the panel the peer above instead of the default behavior, so the panel itself
			// appears to UI automation and not just its children.
			return new ProgressPanelAutomationPeer(this);
		}
	}
}
