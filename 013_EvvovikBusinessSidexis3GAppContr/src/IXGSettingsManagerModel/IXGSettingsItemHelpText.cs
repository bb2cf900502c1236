namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
  public interface IXGSettingsItemHelpText
  {
    /// <summary>
    /// Shown only when TattleId is not specified.
    /// </summary>
    string HelpText { get; }
    // If TattleId is specified, TattleId gets displayed instead of HelpText
    string TattleId { get; }
    // Must be specified if TattleId is used. Must contain the XamlName of the corresponding ResourceDictionary
    string TattleModule { get; }
  }
}
