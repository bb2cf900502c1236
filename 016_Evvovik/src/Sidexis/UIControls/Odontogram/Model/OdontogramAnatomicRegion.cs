namespace Evvovik.Sidexis.UIControls.Odontogram.Model
{
    /// <summary>
    /// A tooth in the chart. The control matches selections by LogicalName; LocalizedToothNumber is
    /// the number shown in the chosen numbering scheme.
    /// </summary>
    public class OdontogramAnatomicRegion
    {
        public OdontogramAnatomicRegion(OdontogramAnatomicRegionName logicalName, string localizedToothNumber)
        {
            this.LogicalName = logicalName;
            this.LocalizedToothNumber = localizedToothNumber;
        }

        /// <summary>
        ///     Gets or sets the logical name.
        /// </summary>
        /// <value>The logical name.</value>
        public OdontogramAnatomicRegionName LogicalName { get; private set; }

        /// <summary>
        ///     Gets or sets the localized tooth number.
        /// </summary>
        /// <value>The localized tooth number.</value>
        public string LocalizedToothNumber { get; private set; }
    }
}
