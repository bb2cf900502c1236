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
            // The disk status (as the server reads it) collapses to a colour: OK green, passing or
            // warning states yellow, failed or unknown states red; a newly added enum member
            // throws here until it is listed in one of the groups.
            return diskState switch
            {
                EnumDiskState.OK => Brushes.Green,

                EnumDiskState.Starting or
                EnumDiskState.Stopping or
                EnumDiskState.Service or
                EnumDiskState.Degraded or
                EnumDiskState.Stressed or
                EnumDiskState.PredFail => Brushes.Yellow,

                EnumDiskState.Error or
                EnumDiskState.NonRecover or
                EnumDiskState.NoContact or
                EnumDiskState.LostComm or
                EnumDiskState.Unknown => Brushes.Red,

                _ => throw new InvalidEnumArgumentException(nameof(diskState), (int) diskState, typeof(EnumDiskState))
            };
        }
    }
}
