/*
 * Groups string constants into three static classes: braced GUID-form type identifiers, upper-case
 * device state words, and slash-separated plugin category paths. Each value is const, so C#
 * compiles it into code in other assemblies that uses it, and those assemblies must be rebuilt to
 * pick up a change made here.
 */
using System;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class NGTypeID
    {
        /// <summary>
        /// Most identifiers share one prefix and differ only in the final group, while the others
        /// are unrelated GUIDs. The hex digits mix upper and lower case, so ordinal string
        /// comparisons against these values are case-sensitive, whereas parsing them with Guid
        /// treats both cases alike.
        /// </summary>
        public const string NGTYPEID_CORRECTED_RAW = "{C45CDEF0-48FE-4516-89A7-000000000001}";
        public const string NGTYPEID_VOLUME = "{C45CDEF0-48FE-4516-89A7-000000000002}";
        public const string NGTYPEID_RAW = "{C45CDEF0-48FE-4516-89A7-000000000004}";
        public const string NGTYPEID_PROJECTIONS = "{C45CDEF0-48FE-4516-89A7-000000000005}";
        public const string NGTYPEID_CORRECTED_RAW_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000011}";
        public const string NGTYPEID_VOLUME_SLICE = "{C45CDEF0-48FE-4516-89A7-000000000012}";
        public const string NGTYPEID_REP = "{C45CDEF0-48FE-4516-89A7-000000000013}";
        public const string NGTYPEID_RAW_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000014}";
        public const string NGTYPEID_PROJECTION = "{C45CDEF0-48FE-4516-89A7-000000000015}";
        public const string NGTYPEID_VOXELMAP = "{D6BA5EEA-DD2E-44F0-9C56-2F89BE7B7006}";
        public const string NGTYPEID_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000050}";
        public const string NGTYPEID_2D_RAW = "{99513B1B-565A-45D4-9F9A-BCD2A6E2DB58}";
        public const string NGTYPEID_BLOBS = "{C45CDEF0-48FE-4516-89A7-000000000051}";
        public const string NGTYPEID_MESH = "{441e66d9-8687-416c-8782-970f13c5128a}";
        public const string NGTYPEID_TEXTURESEQUENCE = "{b98b83c0-e34e-4114-96af-f8acf30f36cf}";
        public const string NGTYPEID_SURFACE = "{702db5a3-8d92-49d0-9e8a-395ba6ace88e}";
        public const string NGTYPEID_FS_SCAN = "{8efe7304-0618-4a5f-bb2f-9c4a83d6a937}";
        public const string NGTYPEID_UNKNOWN = "{92093306-1B47-45CB-836F-B0E3A86A0B15}";
        public const string NGTYPEID_FS_SURFACE_COMP_OBJ = "{A506ED7C-2A79-4EC6-9D63-39C2736A3D2D}";
        public const string NGTYPEID_FS_TEXTURE_COMP_JPG = "{A98D6A65-4383-4A7B-9748-AADA1794C089}";
        public const string NGTYPEID_S4_MEDICALDATA = "{2a3da1d3-1d30-4ee0-a722-70850b164add}";
    }
    public static class NGDeviceStates
    {
        /// <summary>
        /// All values are upper case, so a case-sensitive comparison with a lower-case state string
        /// will not match.
        /// </summary>
        public const string Ok = "OK";
        public const string Busy = "BUSY";
        public const string Rescue = "RESCUE";
        public const string Error = "ERROR";
        public const string Unknown = "UNKNOWN";
    }
    public static class XGPluginCategories
    {
        /// <summary>
        /// Several longer paths extend a shorter one by one segment; for example,
        /// Exam/Export/SingleFile starts with Exam/Export. A prefix match on a category therefore
        /// also catches its more specific categories, while an exact match does not.
        /// </summary>
        public const string Void = "Void";
        public const string Program = "Program";
        public const string ImageCreationProgramXray = "ImageCreation/Program/X-ray";
        public const string ExamExport = "Exam/Export";
        public const string ExamExportSingleFile = "Exam/Export/SingleFile";
        public const string ExamImport = "Exam/Import";
        public const string ExamPrint = "Exam/Print";
        public const string ImageExport = "Image/Export";
        public const string ImageExportSingleFile = "Image/Export/SingleFile";
        public const string ImageImport = "Image/Import";
        public const string ImagePrint = "Image/Print";
    }
}
