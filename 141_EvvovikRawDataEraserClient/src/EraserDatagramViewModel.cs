/*
 * Wraps an EraserDatagram and its category view models so that a tri-state IsChecked, a modified
 * flag and an error list can be bound in controls. Category property changes come in through
 * HandleChildPropertyChanged, which marks the wrapper modified and, for enable changes, recomputes
 * IsChecked in VerifyCheckState. Setting IsChecked goes the other way: SetIsChecked pushes the
 * value to every category while _updateAllInProgress blocks the feedback. Category lookups by Guid
 * search the wrapped datagram's own category list, not the view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.RawDataEraser.Client.Events;
using Evvovik.Sidexis.Services.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;

namespace Evvovik.RawDataEraser.Client
{
    /// <summary>
    /// This ViewModel is a wrapper for the datagram it is constructed with which allows databinding inside controls.
    /// </summary>
    public partial class EraserDatagramViewModel : ViewModelBase
    {
        #region Methods

        #region public methods

        /// <summary>
        /// Updates children check state depending on their <see cref="RawDataCategoryDatagramViewModel.IsEnabled" /> property.
        /// </summary>
        public void VerifyCheckState()
        {
            // Null ends up meaning mixed or empty. For example, enabled states [true, true, false]
            // keep true for two items, then false differs, so the result is null and the loop
            // stops. An empty collection also yields null.
            bool? firstItemEnabled = null;
            for (var i = 0; i < RawDataCategories.Count; i++)
            {
                var item = RawDataCategories[i];

                // A null item counts as null here, so it only matches other null items.
                var isEnabled = item?.IsEnabled;

                if (i == 0)
                {
                    firstItemEnabled = isEnabled;
                }

                if (firstItemEnabled != isEnabled)
                {
                    firstItemEnabled = null;
                    break;
                }
            }

            // While SetIsChecked is writing to every category, each child change triggers this
            // method. Half-applied states are not fed back into IsChecked.
            if (!_updateAllInProgress)
            {
                // Passing false for updateChildren keeps a recomputed parent state from being
                // written back to the categories.
                SetIsChecked(firstItemEnabled, false);
            }
        }

        public virtual void RunNow(bool isBackupEnabled, string backupPath, Guid categoryGuid, IRawDataEraserService rawDateEraser)
        {
            // The setting sent to the service is the wrapped datagram's category entry found by
            // Guid.
            rawDateEraser.RunNow(GetEraserSetting(categoryGuid));
        }

        public bool ContainsCategoryGuid(Guid categoryGuid)
        {
            return GetEraserSetting(categoryGuid) is not null;
        }

        #endregion

        #region protected methods

        protected override void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                // The non-null children are copied before Clear so their handlers can still be
                // detached afterwards. The _isDisposed guard keeps repeated calls from doing this
                // twice.
                var cateGories = RawDataCategories.Where(_ => _ is not null).ToList();

                RawDataCategories.Clear();

                foreach (var rawDataCategory in cateGories)
                {
                    rawDataCategory.PropertyChanged -= HandleChildPropertyChanged;
                }

                _isDisposed = true;
            }

            base.Dispose(isDisposing);
        }

        protected virtual void OnErrorsChanged(ErrorsChangedEventArgs eventArgs)
        {
            ErrorsChanged?.Invoke(this, eventArgs);
        }

        protected RawDataCategoryDatagram GetEraserSetting(Guid categoryGuid)
        {
            // Returns null when no category has the Guid, which ContainsCategoryGuid relies on.
            return EraserDatagram.RawDataCategories.FirstOrDefault(categoryDatagram => categoryDatagram.Guid == categoryGuid);
        }

        protected virtual void SetIsRunNowEnabled(bool value)
        {
            CompareSetRaiseProperty(ref _isRunNowEnabled, value, nameof(IsRunNowEnabled));
        }

        #endregion

        #region private methods

        private void CheckifChildCollectionIsValid()
        {
            OnErrorsChanged(new ErrorsChangedEventArgs(Errors));
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent = true)
        {
            // The early return ends the recursion between SetIsChecked and VerifyCheckState once
            // the value stops changing.
            if (value == _isChecked)
            {
                return;
            }

            _isChecked = value;

            // A null value is never pushed to the categories. Setting IsChecked to null is then
            // recomputed below, so if all categories are enabled it turns back to true.
            if (updateChildren && _isChecked.HasValue)
            {
                _updateAllInProgress = true;
                foreach (var category in RawDataCategories)
                {
                    category.IsEnabled = _isChecked.Value;
                }
                _updateAllInProgress = false;
            }

            if (updateParent)
            {
                VerifyCheckState();
            }

            RaisePropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// Properties are matched by name string, and names that match none of the branches are
        /// ignored.
        /// </summary>
        private void HandleChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            if (propertyName == "Error")
            {
                IsModified = true;
                CheckifChildCollectionIsValid();
            }
            else if (propertyName == "IsEnabled")
            {
                VerifyCheckState();
                IsModified = true;
            }
            else if (propertyName == "EffectivePeriodInDays")
            {
                IsModified = true;
            }
        }

        #endregion

        #endregion

        #region events

        public event EventHandler<ErrorsChangedEventArgs> ErrorsChanged;

        #endregion

        #region Properties

        public string Title => EraserDatagram.Title;

        public bool IsInternalEraser
        {
            get => _isInternalEraser;
            protected set => _isInternalEraser = value;
        }

        public bool SupportsBackup
        {
            get => _supportsBackup;
            protected set => _supportsBackup = value;
        }

        public EraserDatagram EraserDatagram { get; }

        public bool IsModified
        {
            get => _isModified;
            set => CompareSetRaiseProperty(ref _isModified, value, nameof(IsModified));
        }

        public ObservableCollection<RawDataCategoryDatagramViewModel> RawDataCategories { get; }

        public bool? IsChecked
        {
            get => _isChecked;
            set => SetIsChecked(value, true);
        }

        public bool IsRunNowEnabled
        {
            get => _isRunNowEnabled;
            set => SetIsRunNowEnabled(value);
        }

        #region Validation

        /// <summary>
        /// A new list is built from the children's current state on every read.
        /// </summary>
        public IList<string> Errors => RawDataCategories.Where(datagramViewModel => datagramViewModel.HasError)
            .Select(datagramViewModel => datagramViewModel.Error).ToList();

        #endregion

        #endregion

        #region private fields

        private bool _isDisposed;
        private bool? _isChecked;
        /// <summary>
        /// True only during the loop in SetIsChecked that assigns IsEnabled to every category.
        /// </summary>
        private bool _updateAllInProgress;
        private bool _isModified;
        private bool _isRunNowEnabled;

        private bool _isInternalEraser;

        private bool _supportsBackup;

        #endregion
    }
}
