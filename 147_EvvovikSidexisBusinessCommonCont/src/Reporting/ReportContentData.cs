/*
 * Bindable pair of an untyped context object and its ReportLayoutInfoData. Both are null until
 * set, and each setter goes through the base class's CompareSetRaiseProperty.
 */
using System.Linq.Expressions;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public sealed class ReportContentData : NotifyPropertyChangedBase
    {
        private object _context;
        public object Context
        {
            get => _context;
            set => CompareSetRaiseProperty(ref _context, value, () => Context);
        }

        private ReportLayoutInfoData _layoutInfo;
        public ReportLayoutInfoData LayoutInfo
        {
            get => _layoutInfo;
            set => CompareSetRaiseProperty(ref _layoutInfo, value, () => LayoutInfo);
        }
    }
}
