namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// A finding attached to a media item.
    /// </summary>
    public class FindingInfo
    {
    }
}
