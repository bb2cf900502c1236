/*
 * Maps tool widget ids to view type names and back; UserInputController uses the backward map to
 * find the widget id of a locking view.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
	static class SupportedTools
	{
		public static IReadOnlyDictionary<string, string> ForwardToolMapper { get; } = new Dictionary<string, string>
		{
			{ "OpenFFPanEditor", "Evvovik.Business.FFPanEditor.OverlayView" },
		};

		public static IReadOnlyDictionary<string, string> BackwardToolMapper { get; } = new Dictionary<string, string>
		{
			{ "Evvovik.Business.FFPanEditor.OverlayView", "OpenFFPanEditor" },
		};
	}
}
