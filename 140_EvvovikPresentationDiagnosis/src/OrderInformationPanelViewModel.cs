/*
 * Holds the order details shown for a media item: a reason text, the indicating doctor's name, a
 * flag for whether each text is present, and a pregnancy flag. The caller passes a media model to
 * Refresh, which looks up the order through the media's tree and fills every property, or clears
 * them all when no order is found. It then raises change notifications for all five properties.
 * The setters are private and raise nothing themselves, so Refresh is the only way new values
 * reach bound listeners.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.Diagnosis
{
    public sealed class OrderInformationPanelViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Set once at construction and passed to BuildXgReasonString on every refresh.
        /// </summary>
        private readonly bool _isDentalChartFdi;
        private string _reason;
        private bool _hasReason;
        private string _indicatingDoctor;
        private bool _hasIndicatingDoctor;
        private bool _isPregnant;

        public OrderInformationPanelViewModel(bool isDentalChartFdi)
        {
            _isDentalChartFdi = isDentalChartFdi;
        }

        public bool IsDentalChartFdi => _isDentalChartFdi;

        public string Reason
        {
            get => _reason;
            // Raises no change notification; Refresh raises it after all values are set.
            private set
            {
                _reason = value;
            }
        }

        public bool HasReason
        {
            get => _hasReason;
            private set
            {
                _hasReason = value;
            }
        }

        public string IndicatingDoctor
        {
            get => _indicatingDoctor;
            private set
            {
                _indicatingDoctor = value;
            }
        }

        public bool HasIndicatingDoctor
        {
            get => _hasIndicatingDoctor;
            private set
            {
                _hasIndicatingDoctor = value;
            }
        }

        public bool IsPregnant
        {
            get => _isPregnant;
            private set
            {
                _isPregnant = value;
            }
        }

        public void Refresh(IMediaBaseModel media)
        {
            var order = media.TryGetOrderFromTree();

            // Resetting every value here keeps details from a previously shown media item from
            // lingering.
            if (order is null)
            {
                Reason = string.Empty;
                HasReason = false;

                IndicatingDoctor = string.Empty;
                HasIndicatingDoctor = false;

                IsPregnant = false;
            }
            else
            {
                Reason = order.BuildXgReasonString(IsDentalChartFdi);
                // False for an empty or null built string.
                HasReason = !string.IsNullOrEmpty(Reason);

                // A missing doctor or a null name gives an empty string, so HasIndicatingDoctor
                // becomes false.
                IndicatingDoctor = order.IndicatingDoctor?.FullName ?? string.Empty;
                HasIndicatingDoctor = !string.IsNullOrEmpty(IndicatingDoctor);

                IsPregnant = order.Patient.IsPatientPregnant;
            }

            // Notifications come only after every value is assigned, so no listener sees a new
            // text alongside an old flag.
            RaisePropertyChanged(nameof(Reason));
            RaisePropertyChanged(nameof(HasReason));
            RaisePropertyChanged(nameof(IndicatingDoctor));
            RaisePropertyChanged(nameof(HasIndicatingDoctor));
            RaisePropertyChanged(nameof(IsPregnant));
        }
    }
}
