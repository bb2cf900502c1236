/*
 * Exposes fixed external-tool key strings, each equal to its own property name through nameof.
 */
namespace Evvovik.Business.Provisioning.Keys
{
    public static class ExternalToolKey
    {
        public static string ClientProvisioning
        {
            get { return nameof(ClientProvisioning); }
        }

        public static string PreviewImageGenerator
        {
            get { return nameof(PreviewImageGenerator); }
        }
    }
}
