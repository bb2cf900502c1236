using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Business.PatientManagement
{
    public partial class PatientData
    {
        /// <summary>
        /// The same value as <see cref="Sex"/>.
        /// </summary>
        public Sex Gender => Sex;

        /// <summary>
        /// The attending doctor set on this record, or null.
        /// </summary>
        public IUserModel TryGetAttendingDoctor()
        {
            return AttendingDoctorModel;
        }
    }
}
