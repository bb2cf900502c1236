/*
 * Carries the values needed to create a new constancy quality check, which refers to an existing
 * acceptance check by Guid and may carry an interval. Every property simply stores what it is
 * given. Nothing validates the strings, the Guid or the interval.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public class NewConstancyQualityCheckInfo
    {
        private string _description;
        private Guid _acceptanceQualityCheck;
        private int? _interval;
        private QualityCheckStandard _standard;
        private string _comment;



        public NewConstancyQualityCheckInfo() { }

        /// <summary>
        /// Sets each value through its property, so any change made to a setter also applies during
        /// construction.
        /// </summary>
        public NewConstancyQualityCheckInfo(string description, Guid acceptanceQualityCheck, int? interval, QualityCheckStandard standard, string comment)
        {
            Description = description;
            AcceptanceQualityCheck = acceptanceQualityCheck;
            Interval = interval;
            Standard = standard;
            Comment = comment;
        }


        public string Description
        {
            get => _description;
            set
            {
                _description = value;
            }
        }

        public Guid AcceptanceQualityCheck
        {
            get => _acceptanceQualityCheck;
            set
            {
                _acceptanceQualityCheck = value;
            }
        }

        /// <summary>
        /// Nullable: null means no interval was supplied. No range is enforced, so zero or negative
        /// values are stored exactly as passed.
        /// </summary>
        public int? Interval
        {
            get => _interval;
            set
            {
                _interval = value;
            }
        }

        public QualityCheckStandard Standard
        {
            get => _standard;
            set
            {
                _standard = value;
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
            }
        }

    }
}
