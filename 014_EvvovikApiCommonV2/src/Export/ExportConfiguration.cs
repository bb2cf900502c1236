using System;

namespace Evvovik.Api.Common.V2.Export
{
    /// <summary>
    /// Represents the export configuration.
    /// </summary>
    public class ExportConfiguration
    {
        /// <summary>
        /// Initializes a ExportConfiguration object.
        /// </summary>
        /// <param name="heading">The heading.</param>
        /// <param name="description">The description.</param>
        /// <param name="exportIconResourceKey">The resource key of the export icon.</param>
        /// <param name="execute">The execute function.</param>
        /// <param name="canExecute">The can execute function.</param>
        /// <param name="toolTip">Tooltip associated with the button of this export.</param>
        public ExportConfiguration(string heading, string description, string toolTip, string exportIconResourceKey, Action execute, Func<bool> canExecute)
        {
            // The constructor takes the tooltip third, although the parameter documentation lists
            // it last. Two of the arguments before it are strings as well, so arguments passed by
            // position can end up swapped without any compile error.
            Heading = heading;
            Description = description;
            ToolTip = toolTip;
            ExportIconResourceKey = exportIconResourceKey;
            Execute = execute;
            CanExecute = canExecute;
        }

        /// <summary>
        /// The name of the item.
        /// </summary>
        public string Name => "Evvovik.Api.Common.V2 Export Plugin - " + Heading;

        /// <summary>
        /// The heading.
        /// </summary>
        public string Heading { get; }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// The Tooltip of the button of the export item.
        /// </summary>
        public string ToolTip { get; }

        /// <summary>
        /// The resource key of the export icon.
        /// </summary>
        public string ExportIconResourceKey { get; }

        /// <summary>
        /// The execute action.
        /// </summary>
        public Action Execute { get; }
        
        /// <summary>
        /// The function telling whether the export can be executed.
        /// </summary>
        public Func<bool> CanExecute { get; }
    }
}
