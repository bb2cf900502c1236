using System;
using System.Collections.Generic;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// An order with all its data as read from generic import data.
    /// </summary>
    public class OrderImportInfoExtended : OrderImportInfo
    {
        public Guid Guid { get; set; }

        /// <summary>
        /// Null for an order without a parent.
        /// </summary>
        public Guid? ParentGuid { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string MediaBaseDescriptorLogicalName { get; set; }

        /// <summary>
        /// Nullable because this struct may be absent; the descriptor's logical name is also held
        /// on its own above.
        /// </summary>
        public MediaDescriptorImportInfo? DescriptorInfo { get; set; }

        public List<string> AnatomicRegions { get; set; }

        public UserImportInfo? RadiologyTech { get; set; }

        public string PatientLastName { get; set; }

        /// <summary>
        /// A plain int, so a missing value cannot be told apart from 0.
        /// </summary>
        public int WeekOfPregnancy { get; set; }
    }
}
