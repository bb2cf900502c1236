/*
 * Bindable practice header data for reports: a name, three address columns, a logo bitmap and four
 * row font sizes. Each setter goes through the base class's CompareSetRaiseProperty with its field
 * and a lambda naming the property.
 */
using System.Linq.Expressions;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public sealed class PracticeInfo : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Only Name starts non-null, as an empty string; the address columns and the logo stay
        /// null until assigned, so readers must handle null.
        /// </summary>
        private string _name = string.Empty;
        public string Name
        {
            get => _name;
            set => CompareSetRaiseProperty(ref _name, value, () => Name);
        }

        private AddressColumnInfo _addressColumn1;
        public AddressColumnInfo AddressColumn1
        {
            get => _addressColumn1;
            // Only replacing a column object goes through this setter; edits to lines inside an
            // existing AddressColumnInfo go through that object's own setters.
            set => CompareSetRaiseProperty(ref _addressColumn1, value, () => AddressColumn1);
        }

        private AddressColumnInfo _addressColumn2;
        public AddressColumnInfo AddressColumn2
        {
            get => _addressColumn2;
            set => CompareSetRaiseProperty(ref _addressColumn2, value, () => AddressColumn2);
        }

        private AddressColumnInfo _addressColumn3;
        public AddressColumnInfo AddressColumn3
        {
            get => _addressColumn3;
            set => CompareSetRaiseProperty(ref _addressColumn3, value, () => AddressColumn3);
        }

        private BitmapSource _logo;
        public BitmapSource Logo
        {
            get => _logo;
            set => CompareSetRaiseProperty(ref _logo, value, () => Logo);
        }

        /// <summary>
        /// All four row font sizes start at 0 until set, so code that renders them must treat 0 as
        /// unset or supply a size.
        /// </summary>
        private double _fontSizeRow0;
        public double FontSizeRow0
        {
            get => _fontSizeRow0;
            set => CompareSetRaiseProperty(ref _fontSizeRow0, value, () => FontSizeRow0);
        }

        private double _fontSizeRow1;
        public double FontSizeRow1
        {
            get => _fontSizeRow1;
            set => CompareSetRaiseProperty(ref _fontSizeRow1, value, () => FontSizeRow1);
        }

        private double _fontSizeRow2;
        public double FontSizeRow2
        {
            get => _fontSizeRow2;
            set => CompareSetRaiseProperty(ref _fontSizeRow2, value, () => FontSizeRow2);
        }

        private double _fontSizeRow3;
        public double FontSizeRow3
        {
            get => _fontSizeRow3;
            set => CompareSetRaiseProperty(ref _fontSizeRow3, value, () => FontSizeRow3);
        }
    }
}
