namespace Evvovik.Api.Common.V1.RemoteControl
{
    /// <summary>
    /// Hands add-ons of the first API version the legacy remote-control window messages.
    /// </summary>
    public interface ILegacyRemoteEventSource : Evvovik.Api.Common.V2.RemoteControl.ILegacyRemoteEventSource
    {
    }
}
