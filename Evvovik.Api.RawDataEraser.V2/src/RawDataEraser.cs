using System.Collections.Generic;

namespace Evvovik.Api.RawDataEraser.V2
{
    /// <summary>
    /// An eraser plug-in: it describes the data categories it erases and, when run, erases the data
    /// of those categories that is older than the given retention periods.
    /// </summary>
    public interface IRawDataEraser
    {
        /// <summary>
        /// The eraser's id, title and data categories, shown to the user and stored with the settings.
        /// </summary>
        EraserDescription GetDescription();

        /// <summary>
        /// Hands the host's services to the plug-in before it is run for the first time.
        /// </summary>
        void Initialize(IRawDataEraserContext context);

        /// <summary>
        /// Erases the data of the given categories that is older than each category's retention period.
        /// </summary>
        void Erase(IList<CategoryEraseParameters> parameters);
    }

    /// <summary>
    /// The host services an eraser plug-in may use.
    /// </summary>
    public interface IRawDataEraserContext
    {
        IPatientManagerFacade PatientManager { get; }

        INamespaceLocatorFacade NamespaceRepository { get; }

        IMetadataFacade MetadataFacade { get; }
    }
}
