/*
 * Declares an event type with a bool payload and no members.
 */
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
	public class CancelPatientSelectionEvent : OwsCompositePresentationEvent<bool>
	{ }
}
