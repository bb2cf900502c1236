/*
 * Records one timed measurement: its type, description, elapsed time, error text and resulting
 * health level, marked for WCF message, binary and data-contract serialization.
 */
using Evvovik.SystemHealth.Configuration;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Evvovik.SystemHealth.Contracts {

    [MessageContract]
    [Serializable]
    [DataContract]
    public class PerformanceInfo {
        [DataMember]
        public EnumMeasurementType MeasurementType { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public TimeSpan? TimeNeeded { get; set; }

        [DataMember]
        public string Error { get; set; }

        /// <summary>
        /// Nullable here, so null can mark an unrated result.
        /// </summary>
        [DataMember]
        public EnumSystemHealthState? ResultState { get; set; }
    }
}
