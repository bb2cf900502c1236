using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// Base of view models: property change notification (see <see cref="NotifyPropertyChangedBase"/>)
    /// and disposal. Subclasses release what they hold in <see cref="Dispose(bool)"/> and call base.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChangedBase, IDisposable
    {
        private bool _isDisposed;

        /// <summary>Raises PropertyChanged for <paramref name="propertyName"/> (empty or null: all properties).</summary>
        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Called when the view of this view model is being loaded; subclasses set up what the view needs. Does nothing here.</summary>
        public virtual Task OnLoading(CancellationToken ct)
        {
            return Task.FromResult(true);
        }

        /// <summary>Called when the view of this view model is being unloaded; subclasses release what <see cref="OnLoading"/> set up. Does nothing here.</summary>
        public virtual Task OnUnloading(CancellationToken ct)
        {
            return Task.FromResult(true);
        }

        /// <summary>Called after the view became the active one. Does nothing here.</summary>
        public virtual void UpdateAfterSwitchToActive()
        {
        }

        /// <summary>Called after the view stopped being the active one. Does nothing here.</summary>
        public virtual void UpdateAfterSwitchToInactive()
        {
        }

        /// <summary>Disposes the view model once; later calls do nothing.</summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            Dispose(true);
            _isDisposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases what the view model holds; <paramref name="isDisposing"/> is true when called from <see cref="Dispose()"/>.</summary>
        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}
