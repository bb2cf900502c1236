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

        DateTime CreationTimeStamp { get; set; }

        /// <summary>
        /// The doctor responsible for the finding.
        /// </summary>
        IUserModel ResponsibleDoctor { get; set; }

        /// <summary>
        /// The anatomic regions the finding concerns (logical names).
        /// </summary>
        IEnumerable<string> ClassicRegions { get; set; }

        /// <summary>
        /// The medium (a media model) the finding is written for.
        /// </summary>
        IIdentifyable AssociatedMediaBaseModel { get; set; }

        /// <summary>
        /// True while the finding was never stored.
        /// </summary>
        bool IsTransient { get; }

        /// <summary>
        /// The view the finding was written in (a view focus state of the media workspace), so it can be shown
        /// again; null if none was saved.
        /// </summary>
        object ViewFocus { get; set; }
    }
}
