using JetBrains.Annotations;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides the information necessary to create a FMX object to continue a session.
    /// </summary>
    public class FmxContinueOrRetakePayload
    {
        /// <summary>
        /// Gets the selected X-ray device.
        /// </summary>
        [CanBeNull]
        public IDeviceModel SelectedDevice { get; }

        /// <summary>
        /// Gets the corresponding FMX object.
        /// </summary>
        public IScanModel ViewsetScan { get; }

        /// <summary>
        /// Gets the containing order source.
        /// </summary>
        public IAmbientOrderSource AmbientOrderSource { get; }

        /// <summary>
        /// Gets the FMX position.
        /// </summary>
        public int OrderPosition { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FmxContinueOrRetakePayload"/> class.
        /// </summary>
        /// <param name="selectedDevice">Provides the X-ray device.</param>
        /// <param name="ambientOrderSource">Provides the containing order source.</param>
        /// <param name="viewsetScan">Provides the FMX scan (containing a <c>ViewSet.</c>)</param>
        /// <param name="orderPosition">Provides the present FMX position.</param>
        public FmxContinueOrRetakePayload([CanBeNull] IDeviceModel selectedDevice, [NotNull] IAmbientOrderSource ambientOrderSource, [NotNull] IScanModel viewsetScan, int orderPosition)
        {
            // Order source and scan are required. The device may be null while it is not yet
            // chosen.
            Assertion.NotNull(ambientOrderSource, () => ambientOrderSource);
            Assertion.NotNull(viewsetScan, () => viewsetScan);

            SelectedDevice = selectedDevice;
            AmbientOrderSource = ambientOrderSource;
            ViewsetScan = viewsetScan;
            // OrderPosition is not range-checked, so any int, including a negative one, is
            // accepted.
            OrderPosition = orderPosition;
        }
    }
}
