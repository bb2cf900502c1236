using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Names under which the other model pieces read the node data.
    /// </summary>
    public partial class LightDeskMediaData
    {
        /// <summary>The frame this node represents (see <see cref="Frame"/>).</summary>
        public IMediaFrameModel MediaFrame => Frame;

        /// <summary>The frames this node represents: its frame, if it has one.</summary>
        public IEnumerable<IMediaFrameModel> Frames => Frame == null ? Enumerable.Empty<IMediaFrameModel>() : new[] { Frame };

        /// <summary>The placeholder this node represents (see <see cref="Placeholder"/>).</summary>
        public IPlaceholderModel ModalityData => Placeholder;

        /// <summary>The media model of the node (see <see cref="Model"/>).</summary>
        public IMediaBaseModel Media => Model;

        /// <summary>The scan the node stands for; null unless <see cref="Model"/> is a scan.</summary>
        public IScanModel MediaScanModel => Model as IScanModel;

        /// <summary>Position of the node among its siblings in a viewset container.</summary>
        public int Order { get; set; }

        /// <summary>True while the node's frames are shown as a viewset.</summary>
        public bool InViewsetMode { get; set; }

        /// <summary>True when the node holds a frame.</summary>
        public bool RepresentsFrame()
        {
            return Frame != null;
        }

        /// <summary>True when the node stands for a viewset (see <see cref="RepresentsViewset"/>).</summary>
        public bool IsViewsetRepresentation()
        {
            return RepresentsViewset();
        }
    }
}
