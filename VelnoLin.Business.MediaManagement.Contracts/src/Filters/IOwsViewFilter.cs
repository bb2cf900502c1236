
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// A view filter applied to the displayed pixel data of a frame.
    /// </summary>
    public interface IOwsViewFilter
    {
        bool IsActive { get; set; }

        void SetInput(object input);

        void SetOutput(object output);

        void Apply();

        bool IsEqualTo(IOwsViewFilter other);

        object TryCreateCustomFilterUi();

        IOwsViewFilter Copy();
    }
}
