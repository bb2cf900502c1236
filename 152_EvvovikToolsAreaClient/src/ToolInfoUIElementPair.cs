using VelnoLin.Shell.Contracts.ToolsArea;
using System.Windows;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    ///     When an object of type <see cref="ToolInfoUIElementPair" /> is created it represents
    ///     an <see cref="UIElement" /> and its corresponding <see cref="ToolInfo" />. The UIElement should be the
    ///     view model of the Tool (the UI the user will see in the end). The ToolInfo describes the tool (e.g. its
    ///     id).
    /// </summary>
    internal class ToolInfoUIElementPair
    {
        /// <summary>
        /// Both fields are readonly and never assigned in this class, so CurrentView and Tool
        /// always return null.
        /// </summary>
        private readonly UIElement _currentView;
        private readonly ToolInfo _tool;

        public ToolInfoUIElementPair(ToolInfo tool, UIElement currentView)
        {
            _tool = tool;
            _currentView = currentView;
        }

        /// <summary>
        ///     Gets the ToolUIElementPair.UIElement
        /// </summary>
        public UIElement CurrentView
        {
            get { return _currentView; }
        }

        /// <summary>
        ///     Gets the ToolUIElementPair.Tool
        /// </summary>
        public ToolInfo Tool
        {
            get { return _tool; }
        }
    }
}
