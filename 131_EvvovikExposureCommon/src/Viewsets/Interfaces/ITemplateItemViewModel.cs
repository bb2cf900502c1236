namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// An image slot of a viewset template being edited.
    /// </summary>
    public interface ITemplateItemViewModel : IInstanceItemViewModel
    {
        /// <summary>The template the slot belongs to.</summary>
        new ITemplateViewModel Parent { get; set; }
    }
}
