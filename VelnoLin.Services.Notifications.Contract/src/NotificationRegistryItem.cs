using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// One registered notification type with its context, categories and registration count.
    /// </summary>
    public class NotificationRegistryItem
    {
        private int _registrationCount;

        public NotificationRegistryItem(TypeRegistrationRequest registrationRequest)
        {
            if (registrationRequest == null)
                throw new ArgumentNullException(nameof(registrationRequest));

            NotificationType = registrationRequest.NotificationType;
            Context = registrationRequest.Context;
            Categories = registrationRequest.Categories.ToList().AsReadOnly();
            _registrationCount = 1;
        }

        public Type NotificationType { get; }

        public NotificationContext Context { get; }

        /// <summary>
        /// Same as <see cref="Context"/>.
        /// </summary>
        public NotificationContext NotificationContext => Context;

        public IReadOnlyCollection<string> Categories { get; }

        public int RegistrationCount => _registrationCount;

        /// <summary>
        /// True when the given categories are the same set as the registered ones (order and
        /// repeats do not matter).
        /// </summary>
        public bool CheckCategories(IEnumerable<string> categories)
        {
            var other = new HashSet<string>(categories ?? Enumerable.Empty<string>());
            return other.SetEquals(Categories);
        }

        /// <summary>
        /// Counts one more registration and returns the new count.
        /// </summary>
        public int AddRegistration() => Interlocked.Increment(ref _registrationCount);

        /// <summary>
        /// Counts one registration less and returns the remaining count, never below zero.
        /// </summary>
        public int RemoveRegistration()
        {
            if (_registrationCount == 0)
                return 0;

            return Interlocked.Decrement(ref _registrationCount);
        }
    }
}
