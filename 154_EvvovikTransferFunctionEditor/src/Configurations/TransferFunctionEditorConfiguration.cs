using System.Collections.Generic;
using JetBrains.Annotations;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.TransferFunctionEditor.Models;

namespace Evvovik.TransferFunctionEditor.Configurations
{
    /// <summary>
    /// This configuration holds all user saved <see cref="TransferFunctionEditorPreset"/>s.
    /// </summary>
    public class TransferFunctionEditorConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Creates a new instance of <see cref="TransferFunctionEditorConfiguration"/>
        /// </summary>
        public TransferFunctionEditorConfiguration()
        {
        }

        /// <summary>
        /// Gets or sets a list of all user saved <see cref="TransferFunctionEditorPreset"/>s.
        /// </summary>
        public List<TransferFunctionEditorPreset> TransferFunctionEditorPresets { get; set; } = default!;

        /// <summary>
        /// Gets the module-unique identifier for this machine-global configuration type.
        /// Example: string.Format(CultureInfo.InvariantCulture, "{0}Configuration", RootModuleName);
        /// </summary>
        public string TypeIdentifier => "TransferFunctionEditorModuleConfiguration";
    }
}
