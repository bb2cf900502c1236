/*
 * Matches incoming notifications against one subscription for a single DTO type and a category
 * type, then raises a typed event. Invoke drops any message whose runtime type is not exactly TDto
 * or whose category string is not subscribed. Otherwise it turns that string back into a TCategory
 * and passes it through the wrapped callback. GetSubscriptionParameters instead adds this
 * subscription's categories and patient to lists and flags owned by the caller, so several
 * subscriptions can be merged into one combined set of parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications
{
    internal class NotificationSubscription<TDto, TCategory> : NotificationSubscription where TDto : class, INotification
    {
        public WeakEventHandler<NotificationEventArgs<TDto, TCategory>> _weakEventHandler;
        private readonly IEnumerable<TCategory> _categories;
        private readonly bool _forAllCategories;

        public NotificationSubscription(NotificationContext context, IEnumerable<TCategory> categories, bool forAllCategories, Guid? patientGuid,
                                     EventHandler<NotificationEventArgs<TDto, TCategory>> callbackAction)
                : base(context, patientGuid)
        {
            _weakEventHandler = new WeakEventHandler<NotificationEventArgs<TDto, TCategory>>(callbackAction);
            _categories = categories;
            _forAllCategories = forAllCategories;
        }

        internal override Type Type
        {
            get { return typeof(TDto); }
        }

        internal void FireEvent(object sender, NotificationEventArgs<TDto, TCategory> args)
        {
            _weakEventHandler.Handler(sender, args);
        }

        internal override void Invoke(object sender, string category, INotification message, Guid? trackingId, string clientIdSender)
        {
            // Exact type equality, so a message whose type derives from TDto is ignored.
            if (message.GetType() != this.Type)
                return;

            if (!ForAllCategories)
            {
                var testCategories = Categories.Select(categoryValue => categoryValue.ToString()).ToList();
                // Matching compares each category's ToString against the incoming name,
                // case-sensitive; an empty category list rejects every category.
                if (testCategories.All(categoryName => categoryName != category))
                {
                    return;
                }
            }

            Type categoryEnum = typeof(TCategory);

            TDto dto = message as TDto;
            TCategory playload;
            if (categoryEnum.IsEnum)
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings; an unknown name
                // throws. With ForAllCategories set, that name is never checked first.
                playload = (TCategory)Enum.Parse(categoryEnum, category);
            }
            else
            {
                // For string TCategory the name passes through unchanged; for int, "5" becomes 5.
                playload = (TCategory)Convert.ChangeType(category, categoryEnum);
            }
            
            this.FireEvent(sender, new NotificationEventArgs<TDto, TCategory>(dto, playload, trackingId, this.PatientGuid, clientIdSender));
        }

        internal IEnumerable<TCategory> Categories
        {
            get { return _categories; }
        }

        internal override void GetSubscriptionParameters(NotificationContext context, Type notifcationType, List<string> subscribedCategories, ref bool allCategories, List<Guid> subscribedPatients, ref bool allPatients)
        {
            if (Context != context)
                return;

            if (Type != notifcationType)
                return;

            // Flags are only ever set to true, never cleared, so the result stays true once any
            // merged subscription covers all categories.
            if (ForAllCategories)
                allCategories = true;
            else
            {
                var categoryNames = Categories.Select(category => category.ToString()).ToList();
                subscribedCategories.AddRange(categoryNames);
            }

            // A null PatientGuid means every patient; once allPatients is set, further patient
            // GUIDs are not collected.
            if (!allPatients)
            {
                if (PatientGuid == null)
                    allPatients = true;
                else
                    subscribedPatients.Add(PatientGuid.Value);
            }
        }

        internal override bool ForAllCategories
        {
            get { return _forAllCategories; }
        }

        internal override List<string> GetCategories()
        {
            return _categories.Select(category => category.ToString()).ToList();
        }
    }
}
