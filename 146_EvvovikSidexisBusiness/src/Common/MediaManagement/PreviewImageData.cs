/*
 * Holds a current and a preview bitmap behind one lock, raising change notifications for each
 * image, for its availability flag and for a ready flag. All writes go through Update, which sets
 * Current and then Preview. Once SetDataToReady has run, both image setters drop every further
 * write, so the pair stays fixed. Notifications are raised only after the lock is released.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Business.Common.MediaManagement
{
	internal sealed class PreviewImageData : NotifyPropertyChangedBase, IPreviewImageData
	{
		/// <summary>
		/// Guards all three fields; every getter and setter takes it.
		/// </summary>
		private readonly object _lock;

		private bool _isDataReady;
		private BitmapSource _current;
		private BitmapSource _preview;

		public PreviewImageData()
			: this(null, null)
		{
		}

		public PreviewImageData(BitmapSource current, BitmapSource preview)
		{
			_lock = new object();
			_current = current;
			_preview = preview;
		}

		public bool IsDataReady
		{
			get
			{
				var lockWasTaken = false;
				bool b;
				try
				{
					// The ref flag makes the finally block call Exit only when Enter actually
					// acquired the lock.
					Monitor.Enter(_lock, ref lockWasTaken);
					b = _isDataReady;
				}
				finally
				{
					if (lockWasTaken)
						Monitor.Exit(_lock);
				}
				return b;
			}
			private set
			{
				lock (_lock)
				{
					if (_isDataReady == value)
						return;
					_isDataReady = value;
				}
				// Raised outside the lock, so handlers run without it held.
				RaisePropertyChanged(nameof(IsDataReady));
			}
		}

		public bool IsCurrentAvailable => Current != null;

		public bool IsPreviewAvailable => Preview != null;

		public BitmapSource Current
		{
			get
			{
				var lockWasTaken = false;
				BitmapSource f;
				try
				{
					Monitor.Enter(_lock, ref lockWasTaken);
					f = _current;
				}
				finally
				{
					if (lockWasTaken)
						Monitor.Exit(_lock);
				}
				return f;
			}
			private set
			{
				var availabilityChanged = false;
				lock (_lock)
				{
					// After SetDataToReady, writes are ignored silently and no event fires.
					if (_isDataReady)
						return;
					if (Equals(_current, value))
						return;

					var current = _current;
					_current = value;
					// Replacing one bitmap with another raises only Current; IsCurrentAvailable
					// also fires when the value goes to or from null.
					availabilityChanged = CheckIfAvailabilityChanged(current, _current);
				}

				RaisePropertyChanged(nameof(Current));
				if (availabilityChanged)
					RaisePropertyChanged(nameof(IsCurrentAvailable));
			}
		}

		public BitmapSource Preview
		{
			get
			{
				var lockWasTaken = false;
				BitmapSource f;
				try
				{
					Monitor.Enter(_lock, ref lockWasTaken);
					f = _preview;
				}
				finally
				{
					if (lockWasTaken)
						Monitor.Exit(_lock);
				}
				return f;
			}
			private set
			{
				var availabilityChanged = false;
				lock (_lock)
				{
					if (_isDataReady)
						return;
					if (Equals(_preview, value))
						return;

					var current = _preview;
					_preview = value;
					availabilityChanged = CheckIfAvailabilityChanged(current, _preview);
				}

				RaisePropertyChanged(nameof(Preview));
				if (availabilityChanged)
					RaisePropertyChanged(nameof(IsPreviewAvailable));
			}
		}

		public void SetDataToReady()
		{
			IsDataReady = true;
		}

		public void UpdateCurrent(BitmapSource current)
		{
			// Writes the unchanged Preview back, which Equals turns into a no-op without an event.
			Update(current, Preview);
		}

		public void UpdatePreview(BitmapSource preview)
		{
			Update(Current, preview);
		}

		public void Update(BitmapSource current, BitmapSource preview)
		{
			// Each setter locks on its own; Current is stored and notified before Preview.
			Current = current;
			Preview = preview;
		}

		private static bool CheckIfAvailabilityChanged(object oldValue, object newValue)
		{
			// Null to a bitmap gives true, a bitmap to null gives true, and bitmap to bitmap or
			// null to null gives false.
			if (oldValue == null)
				return (newValue != null);
			return newValue == null;
		}
	}
}
