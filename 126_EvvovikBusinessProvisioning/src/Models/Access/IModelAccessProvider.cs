/*
 * Gives out a TModel for reading or writing through an out parameter and returns a disposable
 * scope for that access.
 */
using System;

namespace Evvovik.Business.Provisioning.Models.Access
{
	public interface IModelAccessProvider<TModel> where TModel : class
	{
		IDisposable AccessForRead(out TModel model);
		IDisposable AccessForWrite(out TModel model);
	}
}
