/*
 * Names of settings sections, one per workspace area: general, patient, exposure and output, all
 * sharing the UiWorkspaceSelect_ prefix.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Constants
{
    public static class SettingsSectionConstants
    {
        public const string GeneralSection = "UiWorkspaceSelect_General";

        public const string PatientSection = "UiWorkspaceSelect_Patient";

        public const string ExposureSection = "UiWorkspaceSelect_Exposure";

        public const string OutputSection = "UiWorkspaceSelect_Output";
    }
}
