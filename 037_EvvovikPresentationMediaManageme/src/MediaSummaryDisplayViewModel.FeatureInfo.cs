using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Presentation.MediaManagement
{
    public partial class MediaSummaryDisplayViewModel
    {
        private IOwsFeatureInfo _featureInfo;

        /// <summary>
        /// The licensed features of this station, handed on by the media summary display; the
        /// display shows the medium's summary in the light of them.
        /// </summary>
        public IOwsFeatureInfo FeatureInfo
        {
            get => _featureInfo;
            set => CompareSetRaiseProperty(ref _featureInfo, value);
        }
    }
}
