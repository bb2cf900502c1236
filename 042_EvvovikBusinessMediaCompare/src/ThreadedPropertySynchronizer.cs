using Evvovik.Sidexis.Business.Common.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Business.MediaCompare
{
	/// <summary>
	/// Wrapper of PropertySynchronizer. Used when changes need to be synchronized on another Thread than the property itself.
	/// Only <see cref="Add"/> and <see cref="Remove"/> are guaranteed to be threadsafe.
	/// </summary>
	internal class ThreadedPropertySynchronizer<T> where T : class, INotifyPropertyChanged
	{
		private readonly PropertySynchronizer<T> _inner;

		private object _lock = new object();

		private List<T> _toRemove = new List<T>();
		

		public ThreadedPropertySynchronizer(PropertySynchronizer<T> inner)
		{
			this._inner = inner;
		}

		/// <summary>
		/// A Remove that failed earlier is settled here: the pending entry is dropped and the item
		/// is not added. Each pending entry cancels one Add.
		/// </summary>
		public void Add(T toSync)
		{
			lock (_lock)
			{
				if( _toRemove.Contains( toSync ) )
				{
					_toRemove.Remove( toSync );
					return;
				}
				_inner.Add(toSync);
			}
		}

		/// <summary>
		/// When the inner Remove throws OwsInvalidOperationException, the item is held as pending
		/// so that its late Add is skipped.
		/// </summary>
		public void Remove(T toSync)
		{
			lock (_lock)
			{
                try
                {
					_inner.Remove(toSync);
				}
                catch( OwsInvalidOperationException )
                {
					//the Binding Initialisation thread may be longer than the Dispose Thread, hence its event still can be registrered.
					_toRemove.Add( toSync );
                }				
			}
		}


		/// <summary>
		/// This call takes no lock and is passed straight to the inner synchronizer.
		/// </summary>
		public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, Func<T, T, TProperty, TProperty, TProperty, TProperty> mappingFunction)
		{
            _inner.AddSyncProperty( propertyLambda, mappingFunction );	
		}

		public void PauseSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, bool paused)
		{
            _inner.PauseSyncProperty<TProperty>(propertyLambda, paused);
		}
	}
}
