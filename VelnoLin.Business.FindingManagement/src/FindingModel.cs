using System;
using System.Collections.Generic;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.FindingManagement
{
    /// <summary>
    /// A finding written for a medium. A new one has a new guid and no key; a finding read or stored by the
    /// <see cref="FindingManager"/> carries the key of its stored record, so saving it again updates that record.
    /// </summary>
    public class FindingModel : IFindingModel
    {
        public FindingModel()
            : this(Guid.NewGuid())
        {
        }

        internal FindingModel(Guid guid)
        {
            Guid = guid;
            CreationTimeStamp = DateTime.Now;
            ClassicRegions = new List<string>();
        }

        public Guid Guid { get; internal set; }

        /// <summary>
        /// The key of the stored record; 0 while the finding was never stored.
        /// </summary>
        public int Key { get; internal set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public IUserModel ResponsibleDoctor { get; set; }

        public IEnumerable<string> ClassicRegions { get; set; }

        public IIdentifyable AssociatedMediaBaseModel { get; set; }

        public bool IsTransient => Key == 0;

        public object ViewFocus { get; set; }
    }
}
