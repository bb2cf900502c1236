/*
 * Carries one captured UI action line as the Message text of the ActionCaptured event.
 */
using System;

namespace Evvovik.UIActionCapturing
{
	public class ActionCapturedEventArgs
	{
		public ActionCapturedEventArgs(String msg)
		{
			Message = msg;
		}
		public string Message { get; private set; }
	}
}
