/*
 * Represents one doctor in a bound list with fixed display, search and sort strings and an
 * optional id, and hands out the doctor's edit model on demand through a stored factory. The three
 * constructors fill the same state from a user model, from an edit model that is returned as is,
 * or from raw values. Update refreshes only the name and search text and raises change
 * notifications for them; OrderText and the id stay as set at construction.
 */
using System;
using System.ComponentModel;
using System.Threading;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.PatientManagement.ViewModel
{
    public class DoctorCollectionItemViewModel : INotifyPropertyChanged
    {
        private Func<IUserEditModel> _editModelFactory;
        private String _displayName;
        private String _textSearch;
        private String _orderText;
        private readonly Guid? _guid;

        /// <summary>
        /// Backing delegate for PropertyChanged, replaced whole by the accessors below rather than
        /// changed in place.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        public String DisplayName
        {
            get { return _displayName; }
            private set { _displayName = value; }
        }

        public String TextSearch
        {
            get { return _textSearch; }
            private set { _textSearch = value; }
        }

        public String OrderText
        {
            get { return _orderText; }
            private set { _orderText = value; }
        }

        public Guid? Guid
        {
            get { return _guid; }
        }


        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldValue;
                PropertyChangedEventHandler newValue;
                // Retries the combine until no other thread has swapped the delegate in between,
                // so concurrent subscriptions are not lost.
                do
                {
                    oldValue = _propertyChanged;
                    newValue = (PropertyChangedEventHandler)Delegate.Combine(oldValue, value);
                }
                while (Interlocked.CompareExchange(ref _propertyChanged, newValue, oldValue) != oldValue);
            }

            remove
            {
                PropertyChangedEventHandler oldValue;
                PropertyChangedEventHandler newValue;
                // Same compare-and-swap loop for removal; removing a handler that was never added
                // leaves the delegate unchanged.
                do
                {
                    oldValue = _propertyChanged;
                    newValue = (PropertyChangedEventHandler)Delegate.Remove(oldValue, value);
                }
                while (Interlocked.CompareExchange(ref _propertyChanged, newValue, oldValue) != oldValue);
            }
        }


        public DoctorCollectionItemViewModel(IUserModel attendingDoctor, Func<IUserEditModel> editModelFactory)
        {
            _editModelFactory = editModelFactory;
            _guid = attendingDoctor.Guid;
            DisplayName = attendingDoctor.FullName;
            TextSearch = attendingDoctor.LastName;
            OrderText = attendingDoctor.LastName;
        }

        public DoctorCollectionItemViewModel(IUserEditModel attendingDoctor)
        {
            // Captures the given edit model so GetEditModel returns that same instance on every
            // call.
            _editModelFactory = () => attendingDoctor;
            _guid = attendingDoctor.Guid;
            DisplayName = attendingDoctor.FullName;
            TextSearch = attendingDoctor.LastName;
            OrderText = attendingDoctor.LastName;
        }

        public DoctorCollectionItemViewModel(Guid? guid, String displayName, String textSearch, String orderText, Func<IUserEditModel> editModelFactory)
        {
            _editModelFactory = editModelFactory;
            _guid = guid;
            DisplayName = displayName;
            TextSearch = textSearch;
            OrderText = orderText;
        }

        public void Update(IUserModel attendingDoctor)
        {
            DisplayName = attendingDoctor.FullName;
            TextSearch = attendingDoctor.LastName;

            RaisePropertyChanged(nameof(DisplayName));
            RaisePropertyChanged(nameof(TextSearch));
        }

        public IUserEditModel GetEditModel()
        {
            // Returns null when no factory was supplied; otherwise each call runs the factory
            // again.
            return _editModelFactory?.Invoke();
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // Reads the delegate once into a local so an unsubscribe on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = _propertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
