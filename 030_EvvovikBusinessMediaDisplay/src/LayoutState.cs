/*
 * Four layout states, with Completed as zero, the enum's default value.
 */
namespace Evvovik.Business.MediaDisplay
{
    public enum LayoutState
    {
        Completed = 0,
        Requested = 1,
        InProgress = 2,
        InProgressAndRequestedAgain = 3
    }
}
