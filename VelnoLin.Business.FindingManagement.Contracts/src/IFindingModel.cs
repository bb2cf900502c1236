using System;
using System.Collections.Generic;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    /// <summary>
    /// A finding (diagnosis) written for a medium.
    /// </summary>
    public interface IFindingModel : IIdentifyable
    {
        string Title { get; set; }

        string Description { get; set; }

        DateTime CreationTimeStamp { get; }

        /// <summary>
        /// The doctor responsible for the finding.
        /// </summary>
        IUserModel ResponsibleDoctor { get; set; }

        /// <summary>
        /// The anatomic regions the finding concerns (logical names).
        /// </summary>
        IEnumerable<string> ClassicRegions { get; set; }
    }
}
