/*
 * Holds one order's data for import and export. It records identifiers, a creation time, a
 * descriptor name and a list of regions, plus optional staff, reason and patient fields.
 */
using VelnoLin.Resources;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class OrderImExport
    {
        /// <summary>
        /// Guid is a value type and always has a value, so IsNullable = false keeps XmlSerializer
        /// from ever writing this element as nil.
        /// </summary>
        [XmlElement(IsNullable = false, Type = typeof(Guid))]
        public Guid Guid { get; set; }

        /// <summary>
        /// Null means the order has no parent.
        /// </summary>
        public Guid? ParentGuid { get; set; } = null;

        public Guid AssociatedMedia { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string MediaDescriptorLogicalName { get; set; }

        public List<string> AnatomicRegions { get; set; }

        public string Reason { get; set; } = null;

        public Guid? IndicatingDoctor { get; set; } = null;

        public Guid? RadiologyTech { get; set; } = null;

        public string PatientLastName { get; set; } = null;
        public bool IsPatientPregnant { get; set; } = false;
        /// <summary>
        /// Defaults to zero, and nothing here ties its value to IsPatientPregnant.
        /// </summary>
        public int WeekOfPregnancy { get; set; } = 0;
    }

}
