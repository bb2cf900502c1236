namespace Evvovik.Api.AppServices.V4.Types.Media
{
    /// <summary>
    /// What kind of media an item is: its logical name (e.g. "XRay2D.Extraoral.Panorama") and
    /// the take type of the classic program.
    /// </summary>
    public class DescriptorInfo
    {
        public string LogicalName { get; set; }

        public string ClassicTakeType { get; set; }
    }
}
