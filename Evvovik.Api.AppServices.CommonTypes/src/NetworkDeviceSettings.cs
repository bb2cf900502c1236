namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// Settings of one network device, as handed to the subscribers of the network-device-list
    /// event (Evvovik.Api.AppServicesTools.Eventing). No caller reads a member of it yet, so it
    /// carries none.
    /// </summary>
    public class NetworkDeviceSettings
    {
    }
}
