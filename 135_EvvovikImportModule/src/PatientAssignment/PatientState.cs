/*
 * Patient database states; the default value, zero, is Undefined.
 */
namespace Evvovik.ImportModule.PatientAssignment
{
    public enum PatientState
    {
        Undefined,

        NotInDataBase ,

        InDatabase,

        InDatabasePotentialDuplicate
    }
}
