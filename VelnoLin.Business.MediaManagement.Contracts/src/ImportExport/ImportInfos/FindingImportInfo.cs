using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A finding as read from import data.
    /// </summary>
    public class FindingImportInfo
    {
        public Guid AssociatedMedia { get; set; }

        public string Description { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// A single string here, whereas OrderImportInfoExtended holds its regions as a list of
        /// strings.
        /// </summary>
        public string AnatomicRegions { get; set; }

        public UserImportInfo ResponsibleDoctor { get; set; }
    }
}
