using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Contains the basic state for a common header and footer.
    /// </summary>
    public sealed class DefaultHeaderFooterInfo : NotifyPropertyChangedBase
    {
        private string _title;
        private ReportPatientInfo _patient;
        /// <summary>
        /// The type name is fully qualified, and the same fully qualified name is used again on the
        /// Practice property below.
        /// </summary>
        private Evvovik.Sidexis.Business.Common.Contracts.Reporting.PracticeInfo _practice;

        /// <summary>
        /// Gets or sets the report title.
        /// </summary>
        /// <value>The report title.</value>
        public string Title
        {
            get { return _title; }
            // CompareSetRaiseProperty raises PropertyChanged only when the value changes, so
            // setting the same title again does not refresh bindings.
            set { CompareSetRaiseProperty(ref _title, value, () => Title); }
        }

        /// <summary>
        /// Gets or sets the patient.
        /// </summary>
        /// <value>The patient.</value>
        public ReportPatientInfo Patient
        {
            get { return _patient; }
            set { CompareSetRaiseProperty(ref _patient, value, () => Patient); }
        }

        /// <summary>
        /// Gets or sets the practice.
        /// </summary>
        /// <value>The practice.</value>
        public Evvovik.Sidexis.Business.Common.Contracts.Reporting.PracticeInfo Practice
        {
            get { return _practice; }
            set { CompareSetRaiseProperty(ref _practice, value, () => Practice); }
        }

        public DefaultHeaderFooterInfo()
        {
            // Only the title starts as an empty string; patient and practice stay null until they
            // are set, so header and footer bindings must allow for a missing patient or practice.
            _title = string.Empty;
        }
    }
}
