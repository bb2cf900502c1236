using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Base;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// The features of the running application, as its feature info provider tells them.
    /// </summary>
    public class OwsFeatureInfo : IOwsFeatureInfo
    {
        private readonly IApplicationFeatureInfoProvider _applicationFeatureInfoProvider;

        public OwsFeatureInfo(IApplicationFeatureInfoProvider applicationFeatureInfoProvider)
        {
            _applicationFeatureInfoProvider = applicationFeatureInfoProvider ?? throw new ArgumentNullException(nameof(applicationFeatureInfoProvider));
        }

        /// <summary>
        /// Asked of the provider on every read, not cached, so a change there shows at once.
        /// </summary>
        public bool SupportsVolumeData => _applicationFeatureInfoProvider.WantsToSupportVolumeData;
    }
}
