namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// What kind of media an item is: its logical name and the take type of the classic program.
    /// </summary>
    public class DescriptorInfo
    {
        public string LogicalName { get; set; }

        public string ClassicTakeType { get; set; }
    }
}
