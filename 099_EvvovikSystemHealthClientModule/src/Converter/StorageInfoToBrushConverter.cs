using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.Converter
{
    public static class StorageInfoToBrushConverter
    {
        public static Brush ToBrush(this EnumDiskState diskState)
        {
            // Every BitLocker sub-state collapses to its base colour; a newly added enum member
            // throws here until it is listed in one of the groups.
            return diskState switch
            {
                EnumDiskState.Green => Brushes.Green,

                EnumDiskState.Yellow or
                EnumDiskState.YellowBitLockerEncrypting or
                EnumDiskState.YellowBitLockerDecrypting or
                EnumDiskState.YellowBitLockerQueued or
                EnumDiskState.YellowBitLockerOnHold or
                EnumDiskState.YellowBitLockerRecoveryNeeded or
                EnumDiskState.YellowBitLockerResumePending => Brushes.Yellow,

                EnumDiskState.Red or
                EnumDiskState.RedBitLockerEncrypted or
                EnumDiskState.RedBitLockerPartiallyEncrypted or
                EnumDiskState.RedBitLockerUnknownLockStatus => Brushes.Red,

                _ => throw new InvalidEnumArgumentException(nameof(diskState), (int) diskState, typeof(EnumDiskState))
            };
        }
    }
}
