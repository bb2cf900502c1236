using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
    /// <summary>
    /// The message shown (through the confirm message event) when media cannot be opened because
    /// not enough memory is available.
    /// </summary>
    public class NotEnoughMemoryToOpenMediaMessage : ConfirmMessage
    {
        public NotEnoughMemoryToOpenMediaMessage()
            : base(BasicResources.NotEnoughMemoryToOpenMedia)
        {
        }
    }
}
