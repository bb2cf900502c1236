namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// A light desk layout that stacks the frames one over another (each slightly offset), as
    /// asked for when frames are to be arranged overlapped.
    /// </summary>
    public interface IStackLayoutTemplate : ILightDeskLayoutTemplate
    {
    }
}
