/*
 * Bindable layout details of a built report: the actual layout format and a font size, which start
 * at the enum's zero value and 0.
 */
using System.Linq.Expressions;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public sealed class ReportLayoutInfoData : NotifyPropertyChangedBase
    {
        private ReportLayoutFormats _actualLayoutFormat;
        public ReportLayoutFormats ActualLayoutFormat
        {
            get => _actualLayoutFormat;
            set => CompareSetRaiseProperty(ref _actualLayoutFormat, value, () => ActualLayoutFormat);
        }

        private double _fontSize;
        public double FontSize
        {
            get => _fontSize;
            set => CompareSetRaiseProperty(ref _fontSize, value, () => FontSize);
        }
    }
}
