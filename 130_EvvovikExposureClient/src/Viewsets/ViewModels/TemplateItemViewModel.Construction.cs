namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

    internal sealed partial class TemplateItemViewModel
    {
        /// <summary>Initializes a new instance of the <see cref="TemplateItemViewModel" /> class.</summary>
        /// <param name="mediaDescriptorLogicalName">The media descriptor logical name.</param>
        /// <param name="sensorOrientation">The sensor orientation.</param>
        /// <param name="frame">The frame.</param>
        /// <param name="orderPosition">The order position.</param>
        /// <param name="maximumSize">The maximum size.</param>
        /// <param name="anatomicRegions">The anatomic regions.</param>
        /// <param name="isOdontogramEnabled">Whether the regions of the slot may be picked in the odontogram.</param>
        /// <param name="dispatcherContext">The dispatcher context.</param>
        public TemplateItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions, bool isOdontogramEnabled, IUIDispatcherContext dispatcherContext)
            : base(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, Guid.Empty, null, maximumSize, anatomicRegions, dispatcherContext)
        {
            // A template slot holds no image; it is only turned by the two rotate commands.
            _rotateClockwiseCommand = new OwsUICommand(OnRotateClockwise);
            _rotateCounterClockwiseCommand = new OwsUICommand(OnRotateCounterClockwise);
            IsOdontogramEnabled = isOdontogramEnabled;
        }
    }
}
