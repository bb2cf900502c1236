using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Widgets
{
	/// <summary>
	/// Shared interface for handling different edit mode changes in the UI.
	/// </summary>
	public interface IMultiSelectHandler
	{
		/// <summary>
		/// Opens the multiselect editor ui in deeper case.
		/// </summary>
		/// <param name="workspace">Current workspace in context.</param>
		void EnableMultiSelectEditor(ILightDeskWorkspaceModel workspace);

		/// <summary>
		/// Returns a flag for the transition from the workspace in context to the target workspace.
		/// </summary>
		bool HandleTransition(IMediaWorkspaceModel workspaceInContext, IMediaWorkspaceBase targetWorkspace);
	}
}
