/*
 * Pairs an anatomic region's logical name with a localized tooth number string. Both are set in
 * the constructor and have private setters.
 */
namespace VelnoLin.Fundamentals.UI.Controls.Odontogram.Model
{
    public class OdontogramAnatomicRegion
    {
        public OdontogramAnatomicRegion(OdontogramAnatomicRegionName logicalName, string localizedToothNumber)
        {
            LogicalName = logicalName;
            LocalizedToothNumber = localizedToothNumber;
        }

        public OdontogramAnatomicRegionName LogicalName { get; private set; }

        public string LocalizedToothNumber { get; private set; }
    }
}
