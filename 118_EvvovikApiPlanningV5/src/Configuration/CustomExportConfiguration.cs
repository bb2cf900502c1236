using System;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// An export of an extension module: the button it shows in the export area and what it does.
    /// </summary>
    public class CustomExportConfiguration
    {
        public CustomExportConfiguration(string heading, string description, string toolTip, string exportIconResourceKey, Action<IExportContext> execute, Func<IExportContext, bool> canExecute)
        {
            Heading = heading;
            Description = description;
            ToolTip = toolTip;
            ExportIconResourceKey = exportIconResourceKey;
            Execute = execute;
            CanExecute = canExecute;
        }

        /// <summary>
        /// The name the export plugin is stored under (its last used settings).
        /// </summary>
        public string Name => "Evvovik.Api.Planning.V5 Export Plugin - " + Heading;

        public string Heading { get; }

        public string Description { get; }

        public string ToolTip { get; }

        /// <summary>
        /// An absolute URI of the icon.
        /// </summary>
        public string ExportIconResourceKey { get; }

        public Action<IExportContext> Execute { get; }

        public Func<IExportContext, bool> CanExecute { get; }
    }
}
