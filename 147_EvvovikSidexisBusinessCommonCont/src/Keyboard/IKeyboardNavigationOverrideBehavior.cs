namespace Evvovik.Sidexis.Business.Common.Contracts.Keyboard
{
    /// <summary>
    /// A plucggable controller behavior for controllers implementing <see cref="IRequestSpecificTabbingNavigation"/>.
    /// Implement this interface if your controller needs to handle keyboard commands by implementing
    /// <see cref="IRequestSpecificTabbingNavigation"/>.
    /// </summary>
    public interface IKeyboardNavigationOverrideBehavior
    {
        string GetModuleSummary();
    }
}
