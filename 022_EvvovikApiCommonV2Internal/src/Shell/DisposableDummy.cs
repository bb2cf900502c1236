/*
 * Dispose does nothing; UserInputController.Lock hands one to a view factory to build a probe
 * view.
 */
using System;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
	sealed class DisposableDummy : IDisposable 
    {
		public void Dispose()
        {
		}
	}
}
