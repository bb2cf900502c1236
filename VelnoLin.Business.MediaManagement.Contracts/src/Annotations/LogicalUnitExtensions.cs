namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The unit symbol shown after a measured length.
    /// </summary>
    public static class LogicalUnitExtensions
    {
        public static string ToDisplayText(this LogicalUnit unit)
        {
            return unit == LogicalUnit.Millimeter ? "mm" : "px";
        }
    }
}
