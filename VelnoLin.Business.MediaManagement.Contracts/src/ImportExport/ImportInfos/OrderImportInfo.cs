using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// An order as read from import data, bound to the medium it belongs to.
    /// </summary>
    public class OrderImportInfo
    {
        public Guid AssociatedMedia { get; set; }

        public string Reason { get; set; }

        public string RequestID { get; set; }

        public bool IsPatientPregnant { get; set; }

        public UserImportInfo? IndicatingDoctor { get; set; }
    }
}
