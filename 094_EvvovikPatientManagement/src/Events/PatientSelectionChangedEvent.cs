#pragma warning disable 1591 // to disable warning for missing XML comment
namespace Evvovik.PatientManagement.Events
{
	using VelnoLin.Tools.Extensions.Events;

	/// <summary>
	/// PatientSelectionChangedEvent
	/// </summary>
	internal class PatientSelectionChangedEvent : OwsCompositePresentationEvent<PatientSelectionChangedEventArgs>
	{
	}
}
