namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// The viewmodel of the reminder settings page; the layout manager resolves it by this interface.
    /// </summary>
    public interface IReminderConfigurationViewModel
    {
    }
}
