namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The state of the patient
    /// </summary>
    public enum PatientState
    {
        /// <summary>
        /// The default <see cref="Undefined"/>
        /// </summary>
        Undefined,
        /// <summary>
        /// The patient does not exist in the database
        /// </summary>
        NotInDataBase,
        /// <summary>
        /// The patient is in the database
        /// </summary>
        InDatabase,
        /// <summary>
        /// Unlike the other members, this one has no doc comment. Members after Undefined keep
        /// their numeric values only while the order stays unchanged.
        /// </summary>
        InDatabasePotentialDuplicate
    }
}
