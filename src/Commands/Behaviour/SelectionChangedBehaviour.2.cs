using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands.Behaviour
{
    /// <summary>
    /// Represents Command for SelectionChanged event
    /// <code>&lt;ComboBox cb:SelectionChanged.Command="{Binding LoadCommand}" &gt;&lt;/ComboBox&gt;</code>
    /// </summary>
    public class SelectionChangedBehaviour
    {
        /// <summary>
        /// Attached DependencyProperty used for binding <see cref="ICommand" /> to a Selector
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand),
                typeof(SelectionChangedBehaviour), new PropertyMetadata(PropertyChangedCallback));

        /// <summary>
        /// Set or Gets whether SelectionChanged Behaviour disabled
        /// </summary>
        public static bool IsDisabled
        {
            // Static, so setting it turns the behaviour off for every bound selector at once.
            get; set;
        }

        /// <summary>
        /// Attached DependencyProperty used for passing additional parameters to the command
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object),
                typeof(SelectionChangedBehaviour), new PropertyMetadata(null));

        /// <summary>
        /// Helper method for the PropertyChangedCallback
        /// </summary>
        /// <param name="depObj">Sender</param>
        /// <param name="args">Event args</param>
        public static void PropertyChangedCallback(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            // Attaching the property to anything other than a Selector throws here.
            var comboBox = (Selector)depObj;
            if (comboBox != null)
            {
                // Removed first, so setting Command twice still runs the command once per
                // selection change.
                comboBox.SelectionChanged -= SelectionChanged;
                comboBox.SelectionChanged += SelectionChanged;
            }
        }

        /// <summary>
        /// Provides a static getter for the Command property 
        /// </summary>
        /// <param name="element">UIElement</param>
        /// <returns>ICommand</returns>
        public static ICommand GetCommand(UIElement element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        /// <summary>
        /// Provides a static setter for the CommandParameter property 
        /// </summary>
        /// <param name="element">UIElement</param>
        /// <param name="param">object</param>
        public static void SetCommandParameter(UIElement element, object param)
        {
            element.SetValue(CommandParameterProperty, param);
        }

        /// <summary>
        /// Provides a static getter for the CommandParameter property 
        /// </summary>
        /// <param name="element">UIElement (Sender)</param>
        /// <returns>Object CommandParameter</returns>
        public static object GetCommandParameter(UIElement element)
        {
            return element.GetValue(CommandParameterProperty);
        }

        /// <summary>
        /// Provides a static setter for the Command property
        /// </summary>
        /// <param name="element">UIElement (Sender)</param>
        /// <param name="command">ICommand</param>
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

            var selector = (Selector)sender;
            if (selector != null)
            {
                // An index of -1 means the selection was cleared, so no command runs.
                if (selector.SelectedIndex == -1)
                {
                    return;
                }

                var command = selector.GetValue(CommandProperty) as ICommand;
                var param = selector.GetValue(CommandParameterProperty);
                // Both Command and CommandParameter must be set; a null parameter stops execution.
                // CanExecute is not consulted before Execute.
                if (command != null && param != null)
                {
                    command.Execute(param);
                }
            }
        }
    }
}
