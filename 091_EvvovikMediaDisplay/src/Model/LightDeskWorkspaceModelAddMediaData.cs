/*
 * Holds a set of frames and placeholders together with a size, an anchor point and four flags as
 * plain settable properties, with no logic of its own.
 */
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Model
{
    internal sealed partial class LightDeskWorkspaceModelAddMediaData
    {
        /// <summary>
        /// Both lists stay null until a caller sets them, and the setters store the given list
        /// reference.
        /// </summary>
        public IList<IMediaFrameModel> Frames { get; set; }

        public IList<IPlaceholderModel> Placeholders { get; set; }

        public Size VisibleSize { get; set; }

        public Point Anchor { get; set; }

        public bool CenteredAnchor { get; set; }

        public bool ApplyAutoLayout { get; set; }

        public bool IsViewsetUpdate { get; set; }

        public bool SetProperties { get; set; }
    }
}
