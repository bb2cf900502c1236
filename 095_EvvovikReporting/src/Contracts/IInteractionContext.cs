/*
 * Lets an object carry a swappable context that checks and performs interactions on values.
 */
namespace Evvovik.Reporting.Contracts
{
	public interface IInteractionContextTarget<TInteractionValue>
	{
		IInteractionContext<TInteractionValue> InteractionContext { get; set; }
	}

	/// <summary>
	/// Contravariant, so a context for a base value type also serves derived types.
	/// </summary>
	public interface IInteractionContext<in TInteractionValue>
	{
		bool CanInteract(TInteractionValue interactionValue);

		void Interact(TInteractionValue interactionValue);
	}
}
