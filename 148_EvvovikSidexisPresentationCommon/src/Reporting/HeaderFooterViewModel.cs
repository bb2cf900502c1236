/*
 * Groups what a report header or footer needs to display: layout sizes in a HeaderFooterSettings
 * instance, content in a DefaultHeaderFooterInfo, and the current page number and total page
 * count. Each setter routes through the inherited CompareSetRaiseProperty helper.
 */
#region Using Directives

using VelnoLin.Tools.Types;

using Evvovik.Sidexis.Business.Common.Reporting;

#endregion

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class HeaderFooterViewModel : NotifyPropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// Settings and Data are reference fields that start as null, so consumers must assign both
        /// before reading their members.
        /// </summary>
        private HeaderFooterSettings _settings;

        private DefaultHeaderFooterInfo _data;

        /// <summary>
        /// Both page fields start at 0 and accept any int; this class does not relate PageNumber to
        /// PageCount.
        /// </summary>
        private int _pageNumber;
        private int _pageCount;

        #endregion

        #region Properties

        public HeaderFooterSettings Settings
        {
            get => _settings;
            set => CompareSetRaiseProperty(ref _settings, value, () => Settings);
        }

        public DefaultHeaderFooterInfo Data
        {
            get => _data;
            set => CompareSetRaiseProperty(ref _data, value, () => Data);
        }

        public int PageNumber
        {
            get => _pageNumber;
            set => CompareSetRaiseProperty(ref _pageNumber, value, () => PageNumber);
        }

        public int PageCount
        {
            get => _pageCount;
            set => CompareSetRaiseProperty(ref _pageCount, value, () => PageCount);
        }

        #endregion
    }
}
