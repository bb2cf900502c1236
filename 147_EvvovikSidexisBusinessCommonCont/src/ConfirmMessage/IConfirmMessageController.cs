namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    using VelnoLin.Business.Model.Contracts.Events;

    public interface IConfirmMessageController
    {
        /// <summary>
        /// Takes the VelnoLin event type, named in full to avoid the namespace clash with
        /// ConfirmMessage.
        /// </summary>
        void Show(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message);
    }
}
