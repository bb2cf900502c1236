namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// A model that a view hands an interaction context, through which the model's widgets act on the view.
    /// </summary>
    public interface IInteractionContextTarget<TInteractionValue>
    {
        IInteractionContext<TInteractionValue> InteractionContext { get; set; }
    }

    /// <summary>
    /// Carries out interactions (such as zoom steps) on a view.
    /// </summary>
    public interface IInteractionContext<in TInteractionValue>
    {
        bool CanInteract(TInteractionValue interactionValue);

        void Interact(TInteractionValue interactionValue);
    }
}
