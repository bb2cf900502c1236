/*
 * Bindable holder for three address lines. Each setter passes its field by reference, the new
 * value and a lambda naming the property to the base class's CompareSetRaiseProperty.
 */
using System.Linq.Expressions;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public class AddressColumnInfo : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Every line starts as an empty string rather than null, so a line that was never set
        /// reads as "".
        /// </summary>
        private string _addressLine1 = string.Empty;
        public string AddressLine1
        {
            get => _addressLine1;
            set => CompareSetRaiseProperty(ref _addressLine1, value, () => AddressLine1);
        }

        private string _addressLine2 = string.Empty;
        public string AddressLine2
        {
            get => _addressLine2;
            set => CompareSetRaiseProperty(ref _addressLine2, value, () => AddressLine2);
        }

        private string _addressLine3 = string.Empty;
        public string AddressLine3
        {
            get => _addressLine3;
            set => CompareSetRaiseProperty(ref _addressLine3, value, () => AddressLine3);
        }
    }
}
