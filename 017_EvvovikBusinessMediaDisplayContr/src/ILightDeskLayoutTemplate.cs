/*
 * Declares the contract that layout strategies implement to arrange media frames and placeholders
 * within a workspace of a given size.
 */
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    public interface ILightDeskLayoutTemplate
    {
        /// <summary>
        /// Each constraint pairs an item Guid with the bounding box that item must be positioned
        /// in.
        /// </summary>
        void Layout(IEnumerable<IMediaFrameModel> frames, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize);
    }
}
