using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Base
{
    /// <summary>
    /// A stored record with a global id and soft deletion: IsDeleted marks it deleted, DeletionDate says when.
    /// </summary>
    public class DtoStandardBase : DtoBase
    {
        public virtual Guid Guid { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime? DeletionDate { get; set; }
    }
}
