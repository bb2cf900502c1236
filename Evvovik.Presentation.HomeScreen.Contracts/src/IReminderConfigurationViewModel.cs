namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// The viewmodel of the reminder settings page; the layout manager resolves it by this interface.
    /// </summary>
    public interface IReminderConfigurationViewModel
    {
        /// <summary>
        /// The validation error the view reports; empty when the view has none.
        /// </summary>
        string Error { get; set; }
    }
}
