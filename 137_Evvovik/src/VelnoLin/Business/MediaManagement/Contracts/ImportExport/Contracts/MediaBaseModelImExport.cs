/*
 * Transfer record for one media item: its Guid, optional parent and root Guids, descriptor name,
 * initial flag, name and a list of anatomic region strings.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaBaseModelImExport
    {
        public Guid Guid { get; set; }
        public Guid? Parent { get; set; }
        public Guid Root { get; set; }
        public string DescriptorLogicalName { get; set; }
        public bool IsInitial { get; set; }
        public string Name { get; set; }

        public List<string> AnatomicRegions { get; set; }
    }
}
