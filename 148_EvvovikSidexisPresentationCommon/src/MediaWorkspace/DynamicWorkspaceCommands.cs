/*
 * Defines two static routed commands, each named and owned by this class; being routed, they run
 * only where a command binding in the element tree handles them.
 */
using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class DynamicWorkspaceCommands
    {
        public static readonly RoutedCommand ChangeMediaViewCommand = new RoutedCommand("ChangeMediaViewCommand", typeof (DynamicWorkspaceCommands));
        public static readonly RoutedCommand SelectCommunicationPartnersCommand = new RoutedCommand("SelectCommunicationPartnersCommand", typeof (DynamicWorkspaceCommands));
    }
}
