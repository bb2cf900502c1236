namespace Evvovik.Api.Common.V2.DomainModel
{
    /// <summary>
    /// The execution mode of an order.
    /// </summary>
    public enum OrderExecutionMode
    {
        /// <summary>
        /// These values are numbered explicitly, so keep them fixed because they may be stored or
        /// sent to other processes.
        /// </summary>
        AutoAccept = 0,
        Manual = 1
    }

    /// <summary>
    /// The state of an order.
    /// </summary>
    public enum OrderState
    {
        /// <summary>
        /// The order states are powers of two, spaced apart. Keep these values as they are rather
        /// than renumbering them in sequence.
        /// </summary>
        Scheduled = 4,
        Accepted = 8,
        InProgress = 16,
        Completed = 128
    }

    /// <summary>
    /// The sex of a patient.
    /// </summary>
    public enum Sex
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }

    /// <summary>
    /// The role of a user.
    /// </summary>
    public enum UserRole
    {
        Doctor = 0,
        DentalAssistant = 1,
        RadiologyTech = 2
    }
}
