/*
 * Six internal route kinds with fixed values 0–5; default(Route) is Entry.
 */
namespace VelnoLin.Data.DeviceManagement.V3
{
    internal enum Route
    {
        Entry = 0,
        Device = 1,
        HwSet = 2,
        HwComp = 3,
        QualityInfo = 4,
        QualityCheckStandard = 5
    }
}
