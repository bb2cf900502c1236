using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.CommonEvents
{
    /// <summary>
    /// Published when the settings explorer opens, before its view is built.
    /// </summary>
    public class SettingsOpenedEvent : OwsCompositePresentationEvent<string>
    {
    }
}
