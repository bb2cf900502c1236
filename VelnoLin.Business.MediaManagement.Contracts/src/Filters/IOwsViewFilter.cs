
using VelnoLin.Tools.ParameterTypeSystem;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// A view filter applied to the displayed pixel data of a frame.
    /// </summary>
    public interface IOwsViewFilter
    {
        bool IsActive { get; set; }

        /// <summary>
        /// The filter's display name and the parameters a generic editor can adjust.
        /// </summary>
        MetaType FilterParameters { get; }

        void SetInput(object input);

        void SetOutput(object output);

        void Apply();

        bool IsEqualTo(IOwsViewFilter other);

        object TryCreateCustomFilterUi();

        IOwsViewFilter Copy();

        /// <summary>
        /// Raised when the filter's parameters changed, so that its output is to be computed again.
        /// </summary>
        event System.EventHandler ParametersChanged;
    }
}
