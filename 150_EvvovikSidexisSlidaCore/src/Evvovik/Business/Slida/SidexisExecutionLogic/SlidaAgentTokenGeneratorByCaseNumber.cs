using VelnoLin.Data.Dto;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// Represents a helper class for <see cref="SlidaAgentTokenGenerator"/>
    /// to fetch the required/actual information
    /// with the use of an given case number.
    /// for an execution request.
    /// </summary>
    class PatientWithToken
    {
        /// <summary>
        /// Gets or sets a <see cref="PatientDto"/> the current
        /// <see cref="PatientDto"/> of the patient
        /// whose token was sent to the SIDXSlida.
        /// </summary>
        public PatientDto Patient { get; set; }
        /// <summary>
        /// Gets or sets a <see cref="INToken"/> the current
        /// <see cref="INToken"/> of the patient
        /// whose token was sent to the SIDXSlida.
        /// </summary>
        public Evvovik.Sidexis.SlidaCore.Contracts.Tokens.INToken Token { get; set; }
    }
}
