namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    /// <summary>
    /// Holds shared constants for token fields.
    /// </summary>
    public abstract class SlidaField
  {
        /// <summary>
        /// The default value for a non existing column.
        /// </summary>
        public static string defaultValue = string.Empty;

  }
}
