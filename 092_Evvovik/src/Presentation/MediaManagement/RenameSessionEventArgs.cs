/*
 * Event data naming a session by its Guid and its new Title.
 */
using System;

namespace Evvovik.Presentation.MediaManagement
{
	public class RenameSessionEventArgs : EventArgs
	{
		public Guid Guid { get; set; }

		public string Title { get; set; }
	}
}
