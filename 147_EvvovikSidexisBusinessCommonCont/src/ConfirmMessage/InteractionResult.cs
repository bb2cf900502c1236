/*
 * Results of a confirmation interaction. One carries a save decision with a title, and the other
 * carries only a title.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public class InteractionResult
    {
        /// <summary>
        /// Values are set only here. Private setters keep them read-only outside the class.
        /// </summary>
        public InteractionResult(bool saveRequest, string title)
        {
            SaveRequest = saveRequest;
            Title = title;
        }

        public bool SaveRequest { get; private set; }
        public bool CancelRequest { get; private set; }
        public string Title { get; private set; }
    }

    public class SaveSessionInteractionResult
    {
        public SaveSessionInteractionResult(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }
}
