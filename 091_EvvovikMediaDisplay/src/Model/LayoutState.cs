/*
 * Completed, pending, running, or running with another request pending.
 */
namespace Evvovik.MediaDisplay.Model
{
	public enum LayoutState
	{
		Completed = 0,
		Requested = 1,
		InProgress = 2,
		InProgressAndRequestedAgain = 3
	}
}
