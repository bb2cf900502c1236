/*
 * Internal enum with one member, pinned to explicit numeric value 17.
 */
namespace Evvovik.PatientManagement.Internal;

internal enum HipaaConfigSection
{
    UiWorkspaceSelect_Patient = 17
}
