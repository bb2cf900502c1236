/*
 * Carries the values needed to create a new acceptance quality check: a description, a hardware
 * set Guid, a standard and a comment. Each value is held in a plain field behind a public property
 * and is never checked. Either build it empty and set the properties, or pass all four values to
 * the second constructor.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public class NewAcceptanceQualityCheckInfo
    {
        private string _description;
        private Guid _hardwareSet;
        private QualityCheckStandard _standard;
        private string _comment;



        public NewAcceptanceQualityCheckInfo() { }

        /// <summary>
        /// Assigns through the properties rather than the fields, so any logic later added to a
        /// setter also runs here. Nulls and Guid.Empty pass through unchanged.
        /// </summary>
        public NewAcceptanceQualityCheckInfo(string description, Guid hardwareSet, QualityCheckStandard standard, string comment)
        {
            Description = description;
            HardwareSet = hardwareSet;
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

        public Guid HardwareSet
        {
            get => _hardwareSet;
            set
            {
                _hardwareSet = value;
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
