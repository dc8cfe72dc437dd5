/*
 * Lets a WPF Selector run an ICommand when its selection changes, through the attached Command and
 * CommandParameter properties. Setting Command hooks the selector's SelectionChanged event, and
 * the handler reads both attached values at event time and executes the command with the
 * parameter. The static IsDisabled flag is shared by every selector and stops all executions while
 * true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands.Behaviour
{
    public class SelectionChangedBehaviour
    {
        /// <summary>
        /// While true, the handler returns before reading any attached value on any selector.
        /// </summary>
        public static bool IsDisabled { get; set; }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(SelectionChangedBehaviour), new PropertyMetadata(new PropertyChangedCallback(PropertyChangedCallback)));
		
		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(SelectionChangedBehaviour), new PropertyMetadata(null));

		/// <summary>
		/// Runs on each change of Command, including a change to null; the handler then stays
		/// attached but finds no command. Targets that are not a Selector are ignored.
		/// </summary>
		public static void PropertyChangedCallback(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var element = depObj as Selector;

            if (element != null)
            {
                // Removed first, so a changed Command keeps a single handler.
                element.SelectionChanged -= SelectionChanged;
                element.SelectionChanged += SelectionChanged;
            }            
        }

        public static ICommand GetCommand(UIElement element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

		public static void SetCommandParameter(UIElement element, object param)
		{
			element.SetValue(CommandParameterProperty, param);
		}

		public static object GetCommandParameter(UIElement element)
		{
			return element.GetValue(CommandParameterProperty);
		}

		public static void SetCommand(UIElement element, ICommand command)
        {
            element.SetValue(CommandProperty, command);
        }

        private static void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {           
            if (IsDisabled)
            {
                return;
            }

            var element = sender as Selector;

            if (element != null)
            {
                // An index of -1 means nothing is selected, for example after the selection is
                // cleared, so nothing runs.
                if (element.SelectedIndex == -1) 
                {
                    return;
                }
                var command = element.GetValue(CommandProperty) as ICommand;
                var commandParameter = element.GetValue(CommandParameterProperty);

                // A Command set without a CommandParameter never executes.
                if ((command != null) && (commandParameter != null))
                {
                    command.Execute(commandParameter);
                }                    
            }
        }
    }
}
