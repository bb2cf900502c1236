using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    ///     Provides implementation of IReportPatientInfo.
    ///     Can be used to anonymize the patient and to store patient specific information for printing.
    /// </summary>
    public sealed class ReportPatientInfo : NotifyPropertyChangedBase, IReportPatientInfo
    {
        #region fields

        /// <summary>
        ///     The firstName backing field.
        /// </summary>
        private readonly string _firstName;

        /// <summary>
        ///     The lastName backing field.
        /// </summary>
        private readonly string _lastName;

        /// <summary>
        ///     The birthday backing field.
        /// </summary>
        private readonly DateTime? _birthDate;

        /// <summary>
        ///     The cardId backing field.
        /// </summary>
        private readonly string _cardId;

        /// <summary>
        ///     The image backing field.
        /// </summary>
        private readonly BitmapImage _patientImage;

        /// <summary>
        ///     The configuration containing the hipaa settings.
        /// </summary>
        private readonly HipaaConfiguration _hipaaConfiguration;

        /// <summary>
        ///     Indicates whether this instance is anonymzed or not.
        /// </summary>
        private readonly bool _isAnonymized;

        /// <summary>
        ///     A singleton instance of an anonymized patient.
        /// </summary>
        private static readonly ReportPatientInfo _anonymizedInstance = new ReportPatientInfo(null, true, null);

        #endregion

        #region constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReportPatientInfo"/> class.
        /// </summary>
        /// <param name="patient">The <see cref="IPatientModel"/>.</param>
        public ReportPatientInfo(IPatientModel patient)
            : this(patient, false, null)
        {
        }

        /// <summary>
        ///    Initializes a new instance of the <see cref="ReportPatientInfo"/> class.
        /// </summary>
        /// <param name="patient">The <see cref="IPatientModel"/>.</param>
        /// <param name="hipaaConfiguration">The HipaaConfiguration.</param>
        public ReportPatientInfo(IPatientModel patient, HipaaConfiguration hipaaConfiguration)
            : this(patient, false, hipaaConfiguration)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReportPatientInfo"/> class.
        /// </summary>
        public ReportPatientInfo(IPatientModel patient, bool isAnonymized, HipaaConfiguration hipaaConfiguration)
        {
            // The anonymized flag overrides every privacy setting: each getter checks it first and
            // returns empty or null regardless of the configuration.
            _isAnonymized = isAnonymized;

            // A null patient yields empty strings and a null birth date and image, so the getters
            // never hand null names or card ids to the report.
            _firstName = patient != null ? patient.FirstName : string.Empty;
            _lastName = patient != null ? patient.LastName : string.Empty;
            _birthDate = patient != null ? patient.BirthDate : null;
            _cardId = patient != null ? patient.CardId : string.Empty;
            // The image is converted once here, and a patient without an image leaves the field
            // null.
            _patientImage = (patient != null ? patient.TryGetPatientImage()?.ToBitmapImage() : null);
            _hipaaConfiguration = hipaaConfiguration;

            // Anonymized instances never subscribe because their output cannot change; note the
            // subscription is never removed, so the configuration keeps this instance alive.
            if (_hipaaConfiguration != null && !_isAnonymized)
            {
                _hipaaConfiguration.PropertyChanged += HandleHipaaConfigurationPropertyChanged;
            }
        }

        /// <summary>
        ///    Initializes a new instance of the <see cref="ReportPatientInfo"/> class.
        /// </summary>
        public ReportPatientInfo(string firstName, string lastName, DateTime? birthDate, string cardId, bool isAnonymized, HipaaConfiguration hipaaConfiguration)
        {
            // Unlike the patient-based constructor, null arguments are stored as given, and no
            // patient image is ever set, so PatientImage is always null for instances built this
            // way.
            _isAnonymized = isAnonymized;
            _firstName = firstName;
            _lastName = lastName;
            _birthDate = birthDate;
            _cardId = cardId;
            _hipaaConfiguration = hipaaConfiguration;

            // Same subscription rule as the patient-based constructor: only non-anonymized
            // instances with a configuration listen for setting changes.
            if (_hipaaConfiguration != null && !_isAnonymized)
            {
                _hipaaConfiguration.PropertyChanged += HandleHipaaConfigurationPropertyChanged;
            }
        }

        #endregion

        #region properties

        /// <summary>
        ///     Gets the <see cref="ReportPatientInfo"/> singleton instance for anonymized patients.
        /// </summary>
        public static ReportPatientInfo AnonymizedPatientInfo => _anonymizedInstance;

        /// <summary>
        ///     Gets the first name of the patient.
        /// </summary>
        public string FirstName
        {
            get
            {
                if (_isAnonymized)
                {
                    return string.Empty;
                }

                // A field is hidden only when the settings apply to patient display and that field
                // is switched off; a null configuration shows everything.
                if (_hipaaConfiguration?.UseOnPatientDisplay == true && _hipaaConfiguration?.ShowFirstName == false)
                {
                    return string.Empty;
                }

                return _firstName;
            }
        }

        /// <summary>
        ///     Gets the last name of the patient.
        /// </summary>
        public string LastName
        {
            get
            {
                if (_isAnonymized)
                {
                    return string.Empty;
                }

                if (_hipaaConfiguration?.UseOnPatientDisplay == true && _hipaaConfiguration?.ShowLastName == false)
                {
                    return string.Empty;
                }

                return _lastName;
            }
        }

        /// <summary>
        ///     Gets the birth date of the patient.
        /// </summary>
        public DateTime? BirthDate
        {
            get
            {
                // Birth date is hidden by returning null rather than a default date, so reports
                // can tell "hidden" apart from a real value.
                if (_isAnonymized || (_hipaaConfiguration?.UseOnPatientDisplay == true && _hipaaConfiguration?.ShowBirthDate == false))
                {
                    return null;
                }

                return _birthDate;
            }
        }

        /// <summary>
        ///     Gets the card id of the patient.
        /// </summary>
        public string CardId
        {
            get
            {
                if (_isAnonymized)
                {
                    return string.Empty;
                }

                if (_hipaaConfiguration?.UseOnPatientDisplay == true && _hipaaConfiguration?.ShowCardId == false)
                {
                    return string.Empty;
                }

                return _cardId;
            }
        }

        /// <summary>
        ///     Gets the <see cref="BitmapImage"/> of the patient.
        /// </summary>
        public BitmapImage PatientImage
        {
            get
            {
                // Because && binds tighter than ||, this reads as anonymized OR (settings apply
                // AND image hidden), matching the other getters.
                if (_isAnonymized || _hipaaConfiguration?.UseOnPatientDisplay == true && _hipaaConfiguration?.ShowPatientImage == false)
                {
                    return null;
                }

                return _patientImage;
            }
        }

        #endregion

        #region methods

        /// <summary>
        ///     Handles the <see cref="INotifyPropertyChanged.PropertyChanged"/> event of the <see cref="HipaaConfiguration"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandleHipaaConfigurationPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the Show* settings map to a property; other names, including
            // UseOnPatientDisplay, raise nothing, so bindings are not refreshed when that switch
            // changes.
            if (args == null)
            {
                return;
            }

            switch (args.PropertyName)
            {
                // The case strings must match the HipaaConfiguration property names exactly, since
                // they are compared as plain text.
                case "ShowFirstName":
                    RaisePropertyChanged(nameof(FirstName));
                break;

                case "ShowLastName":
                    RaisePropertyChanged(nameof(LastName));
                break;

                case "ShowBirthDate":
                    RaisePropertyChanged(nameof(BirthDate));
                break;

                case "ShowCardId":
                    RaisePropertyChanged(nameof(CardId));
                break;

                case "ShowPatientImage":
                    RaisePropertyChanged(nameof(PatientImage));
                break;
            }
        }

        #endregion
    }
}
