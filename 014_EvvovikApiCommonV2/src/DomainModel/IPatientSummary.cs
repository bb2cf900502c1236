using System;

namespace Evvovik.Api.Common.V2.DomainModel
{
    /// <summary>
    /// This summary provides basic patient information.
    /// </summary>
    public interface IPatientSummary
    {
        /// <summary>
        /// The guid of the patient.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// The first name.
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// The last name.
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// The card id.
        /// </summary>
        string CardId { get; }

        /// <summary>
        /// The sex.
        /// </summary>
        Sex Sex { get; }

        /// <summary>
        /// The birth date or null.
        /// </summary>
        DateTime? BirthDate { get; }
    }

    /// <summary>
    /// Patient information in the context of an order.
    /// </summary>
    public interface IPatientForOrderSummary : IPatientSummary
    {
        /// <summary>
        /// Returns if the patient is pregnant.
        /// </summary>
        bool IsPatientPregnant { get; }
    }
}
