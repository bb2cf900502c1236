/*
 * Holds a patient's identifying text fields and cleans the names and external card id as they are
 * assigned, so the getters return the stored cleaned values. ToString renders all four fields.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    using System;

    using Evvovik.Sidexis.SlidaCore.Extensions;

    public class PatientIdentification : IPatientIdentification
    {
        private string _externalCardId;

        private string _firstName;

        private string _lastName;

        public string LastName
        {
            get => _lastName;
            // Null stays null; otherwise FilterInvalidChars runs before Trim, and the second
            // null-conditional also covers a null result from the filter.
            set => _lastName = value?.FilterInvalidChars()?.Trim();
        }

        public string FirstName
        {
            get => _firstName;
            set => _firstName = value == null ? null : value.FilterInvalidChars()?.Trim();
        }

        /// <summary>
        /// Stored as raw text, with no parsing or trimming.
        /// </summary>
        public string DateOfBirth { get; set; }

        public string ExternalCardId
        {
            get => _externalCardId;
            set
            {
                // Only trailing whitespace is removed, so leading spaces stay. A value that ends
                // up empty, such as "   ", is stored as null.
                var externalCardId = value == null ? null : value.TrimEnd();
                _externalCardId = externalCardId == string.Empty ? null : externalCardId;
            }
        }

        public override string ToString()
        {
            return "Name='" + LastName + "', FirstName='" + FirstName + "', DateOfBirth='" + DateOfBirth + "', ExternalCardId='" + ExternalCardId + "'";
        }
    }
}
