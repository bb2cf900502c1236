using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// A toolbar: its name, whether it is shown and the widgets it holds.
    /// </summary>
    public interface IToolbarModel
    {
        string Name { get; set; }

        bool IsVisible { get; set; }

        IEnumerable<IWidgetModel> Widgets { get; }

        /// <summary>
        /// Replaces the widgets.
        /// </summary>
        void SetWidgets(IEnumerable<IWidgetModel> widgets);
    }
}
