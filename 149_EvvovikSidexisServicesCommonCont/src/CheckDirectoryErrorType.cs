/*
 * Directory-check problem kinds with fixed numeric codes 0 to 7, plus GeneralError at
 * int.MaxValue.
 */
namespace Evvovik.Sidexis.Services.Common.Contracts
{
    public enum CheckDirectoryErrorType
    {
        None = 0,
        DirectoryDoesNotExist = 1,
        AccessRightsNotSufficient = 2,
        PathInvalid = 3,
        PathInvalidButInitiallyValid = 4,
        Unknown = 5,
        EmptyOrWhitespaces = 6,
        Redundant = 7,
        GeneralError = int.MaxValue
    }
}
