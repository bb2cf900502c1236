using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Published to have a <see cref="ConfirmMessage"/> shown to the user.
    /// </summary>
    public class ConfirmMessageEvent : OwsCompositePresentationEvent<ConfirmMessage>
    {
    }
}
