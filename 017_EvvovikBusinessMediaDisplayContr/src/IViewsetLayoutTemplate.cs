using VelnoLin.Data.Dto.Viewsets;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// API for setting viewset data for arranging frames using the viewset pattern.
    /// </summary>
    public interface IViewsetLayoutTemplate : ILightDeskLayoutTemplate
    {
        /// <summary>
        /// The viewset data this template uses to arrange frames.
        /// </summary>
        ViewsetDto ViewsetDto { get; set; }
    }
}
