/*
 * Carries the details of a subscription change: the notification context, the subscribed type, and
 * category and patient filters, each given as an all-flag plus a sequence. Every value is set once
 * in the constructor and is read-only afterwards.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.InternalContracts
{
    public class SubscriptionChangedEventArg
    {
        /// <summary>
        /// Keeps the category and patient sequences as the references passed in, so later changes
        /// to those collections show through Categories and PatientGuids.
        /// </summary>
        public SubscriptionChangedEventArg(NotificationContext context, Type subscriptionType, bool allCategories, IEnumerable<string> categories, bool allPatients, IEnumerable<Guid> patientGuids)
        {
            SubscriptionType = subscriptionType;
            AllCategories = allCategories;
            Categories = categories;
            _context = context;
            _allPatients = allPatients;
            _patientGuids = patientGuids;
        }

        private Type _subscriptionType;
        private bool _allCategories;
        private IEnumerable<string> _categories;
        private readonly NotificationContext _context;
        private readonly bool _allPatients;
        private readonly IEnumerable<Guid> _patientGuids;

        /// <summary>
        /// The private setters are used only by the constructor, so these three properties behave
        /// like the readonly fields.
        /// </summary>
        public Type SubscriptionType { get => _subscriptionType; private set => _subscriptionType = value; }
        public bool AllCategories { get => _allCategories; private set => _allCategories = value; }
        public IEnumerable<string> Categories { get => _categories; private set => _categories = value; }
        public NotificationContext Context => _context;
        public bool AllPatients => _allPatients;
        public IEnumerable<Guid> PatientGuids => _patientGuids;
    }
}
