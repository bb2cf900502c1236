/*
 * Holds string names for three workspaces and integer order hints for five workspace entries.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public static class MediaWorkspaceLogicalNames
    {

        /// <summary>
        /// The string value differs in case from the member name, so compare against the constant
        /// rather than a typed literal.
        /// </summary>
        public const string LightDesk = "Lightdesk";

        public const string Examination3D = "Examination3D";

        public const string MediaCompare = "CompareDesk";
    }

    public static class MediaWorkspaceDefaultOrderHints
    {
        /// <summary>
        /// The hints rise from 100 to 300, so LightDesk at 200 falls between the high-priority
        /// compare entry at 150 and the indirect 3D entry at 210.
        /// </summary>
        public const int Imaging3D_Direct = 100;
        public const int MediaCompare_High_Priority = 150;
        public const int LightDesk = 200;
        public const int Imaging3D_Indirect = 210;
        public const int MediaCompare = 300;
    }
}
