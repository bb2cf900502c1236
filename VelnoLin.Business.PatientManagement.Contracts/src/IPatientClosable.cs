using System;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Decides whether the current patient may be closed. Stakeholders attached here are asked
    /// before the patient closes and told when it does.
    /// </summary>
    public interface IPatientClosable
    {
        void AttachPatientClosingStakeholder(IClosable stakeholder);

        void DetachPatientClosingStakeholder(IClosable stakeholder);

        /// <summary>
        /// Keeps the patient from being closed until the returned object is disposed; the reason
        /// is shown to a user who tries.
        /// </summary>
        IDisposable EnterPatientCloseProtection(string reason);

        /// <summary>
        /// True if no protection is entered and no stakeholder objects.
        /// </summary>
        bool IsPatientClosable();
    }
}
