using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Binding object for a finding shown in a report.
    /// </summary>
    public sealed class FindingItem : NotifyPropertyChangedBase
    {
        private string _regionList;
        private string _findingText;

        /// <summary>
        /// Gets or sets the region list.
        /// </summary>
        /// <value>The region list.</value>
        public string RegionList
        {
            get { return _regionList; }
            set { CompareSetRaiseProperty(ref _regionList, value, () => RegionList); }
        }

        /// <summary>
        /// Gets or sets the finding text.
        /// </summary>
        /// <value>The finding text.</value>
        public string FindingText
        {
            get { return _findingText; }
            // Like RegionList, a change is reported only when the new text differs from the
            // current one.
            set { CompareSetRaiseProperty(ref _findingText, value, () => FindingText); }
        }

        public FindingItem()
        {
            // Both texts start empty rather than null, so a finding bound before it is filled
            // shows blank text instead of a null value.
            _regionList = string.Empty;
            _findingText = string.Empty;
        }
    }
}
