/*
 * Wraps one value with a visibility flag for binding, and raises PropertyChanged with the property
 * name whenever either of them changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evvovik.PatientManagement.ViewModel
{
    public class ValueBox<T> : INotifyPropertyChanged
    {
        private T _value;
        public virtual T Value
        {
            get => _value;
            set
            {
                // Skips only when the same reference is passed. For a value type T, each side is
                // boxed separately, so every set raises; equal but distinct objects also raise.
                if (ReferenceEquals(_value, value))
                {
                    return;
                }

                _value = value;
                RaisePropertyChanged();
            }
        }

        private bool _show;
        public virtual bool Show
        {
            get => _show;
            set
            {
                if (_show == value)
                {
                    return;
                }

                _show = value;
                RaisePropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName  = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ValueBox()
        {
            // Boxes start visible.
            _show = true;
        }
    }
}
