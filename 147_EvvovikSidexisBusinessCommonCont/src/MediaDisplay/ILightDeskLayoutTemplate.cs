/*
 * Lays out media frames and placeholders within a workspace size under the given constraints. It
 * returns nothing.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using System.Collections.Generic;
    using System.Windows;

    public interface ILightDeskLayoutTemplate
    {
        void Layout(IEnumerable<IMediaFrameModel> frames, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize);
    }
}
