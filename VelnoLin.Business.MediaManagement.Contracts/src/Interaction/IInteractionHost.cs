
namespace VelnoLin.Business.MediaManagement.Contracts.Interaction
{
    public interface IInteractionHost
    {
        IInteraction Interaction { get; }

        /// <summary>
        /// Lets a caller test an interaction before handing it to SetInteraction.
        /// </summary>
        bool CanHandleInteraction(IInteraction interaction);

        void SetInteraction(IInteraction interaction);
    }
}
