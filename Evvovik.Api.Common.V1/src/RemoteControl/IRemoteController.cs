namespace Evvovik.Api.Common.V1.RemoteControl
{
    /// <summary>
    /// Remote-controls the media workspace for add-ons of the first API version.
    /// </summary>
    public interface IRemoteController : Evvovik.Api.Common.V2.RemoteControl.IRemoteController
    {
    }
}
