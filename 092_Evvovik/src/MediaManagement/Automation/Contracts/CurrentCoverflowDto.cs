/*
 * Snapshot of the current coverflow's position, date, delta text and item count for automation
 * status.
 */
namespace Evvovik.MediaManagement.Automation.Contracts
{
    internal sealed class CurrentCoverflowDto
    {
        public int Position { get; set; }
        public System.DateTime Date { get; set; }
        public string DateDeltaText { get; set; }
        public int ItemsCount { get; set; }
    }
}
