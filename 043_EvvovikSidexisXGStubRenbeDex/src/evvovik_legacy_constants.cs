/*
 * Holds integer event codes, a component name, two int-backed enums, and name strings for data
 * objects and their properties.
 */
namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class DDEvents
    {
        public const int NGEvent_DataComplete               = 1130;
        public const int NGEvent_StartEditor                = 1131;
        public const int NGEvent_Cancel                     = 1132;
    }
    public static class SidexisComponentNames
    {
        public const string S4MedicalComponent = "S4MedicalComponent";
    }
    public enum NGReadyState : int
    {
        /// <summary>
        /// No values are given explicitly, so the members number from zero in order: Ready is 0 and
        /// Scheme is 4, and default(NGReadyState) is Ready.
        /// </summary>
        Ready,
        Macro,
        Dialog,
        Saving,
        Scheme
    };
    public enum NGType : int
    {
        /// <summary>
        /// NGNone at -1 is kept apart from NGUnknown at 0, so default(NGType), or a field that was
        /// never set, yields NGUnknown rather than NGNone.
        /// </summary>
        NGNone = -1,
        NGUnknown = 0,
        NGTake = 1,
        NGDiagnosis = 2,
        NGArrow = 3,
        NGRoi = 4,
        NGLength = 5,
        NGText = 6,
        NGAngle = 7,
        NGCut = 8,
        NGImage = 9,
        Exam = 10,
        NGPolyline = 11,
        NGRect = 12,
        NGEllipse = 13,
        NGSymbol = 14,
        NGLUT = 15,
        NGOverlayImage = 16,

        NGPatient = 17,
    };
    public static class NgSpecialNames
    {
        public const string FaceScan_ExamName = "Facescan";

        public const string FaceScan_PropName_AssociatedWith = "AssociatedWith";

        public const string FaceScan_PropName_InitialExamWidth = "InitialExamWidth";

        public const string FaceScan_PropName_InitialExamHeight = "InitialExamHeight";

        /// <summary>
        /// Holds the same text as FaceScan_ExamName, so a string comparison cannot tell the two
        /// uses apart. FaceScan_InitialName below spells the prefix with a capital S, which an
        /// ordinal comparison distinguishes.
        /// </summary>
        public const string FaceScan_ProjectionName = "Facescan";
        public const string DVT_ProjectionName = "DVT";

        public const string FaceScan_PropName_ContainsScreenShot = "ContainsScreenShot";

         public const string FaceScan_InitialName = "FaceScan_Initial";


        public const string TextureComponentName  = "FS.TextureComp_000";
        public const string TextureCompositeName  = "FS.TextureSequence";
        public const string MeshComponentName      = "FS.MeshComp_000";
        public const string MeshCompositeName      = "FS.Mesh";
        public const string RescueDBRefCompositeName = "NGRescueDBRef";
        public const string S4MedicalDataCompositeName = "S4MedicalData";
    }
}
